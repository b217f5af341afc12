using System.IO;

namespace online.contrib.SevenZip
{
    /// <summary>
    /// Pass this interface to the decoder to provide information about encoder properties.
    /// </summary>
    public interface IWriteCoderProperties
    {
        /// <summary>
        /// Writes coder properties to output buffer
        /// </summary>
        /// <param name='outStream'>Output buffer.</param>
        void WriteCoderProperties(System.IO.Stream outStream);
    }
}
