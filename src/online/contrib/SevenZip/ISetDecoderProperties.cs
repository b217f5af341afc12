namespace online.contrib.SevenZip
{
    /// <summary>
	/// Implement this interface to provide information about decoder properties.
    /// </summary>
    public interface ISetDecoderProperties
    {
        /// <summary>
        /// Sets decoder properties
        /// </summary>
        /// <param name='properties'>The properties.</param>
        void SetDecoderProperties(byte[] properties);
    };
}
