namespace online.contrib.SevenZip
{
    /// <summary>
    /// Coder that reads from an input stream and writes to an output stream.
    /// </summary>
    public interface ICoder
    {
        /// <summary>
        /// Codes the data of the input stream into the output stream.
        /// </summary>
        /// <param name='inStream'>Input stream.</param>
        /// <param name='outStream'>Output stream.</param>
        /// <param name='inSize'>Input size.</param>
        /// <param name='outSize'>Output size.</param>
        /// <param name='progress'>Callback progress reference.</param>
        void Code(System.IO.Stream inStream, System.IO.Stream outStream, long inSize, long outSize, ICodeProgress progress);
    }
}
