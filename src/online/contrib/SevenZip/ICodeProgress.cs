namespace online.contrib.SevenZip
{
    /// <summary>
    /// This interface is implemented by decoders that support progress information.
    /// </summary>
    public interface ICodeProgress
    {
        /// <summary>
        /// Callback progress function
        /// </summary>
        /// <param name='inSize'>Size of processed data. Null if size is undefined.</param>
        /// <param name='outSize'>Size of processed data. Null if size is undefined.</param>
        void SetProgress(long inSize, long outSize);
    };
}
