/*
 * A write-only stream that passes compressed bytes to a native decoder, which decompresses them
 * and writes to the file given to the constructor. The constructor opens a native handle and
 * throws IOException if that fails. Each Write feeds one buffer, and a failed feed closes the
 * handle and throws. Dispose closes the handle and throws if closing reports failure. Reading,
 * seeking, length and position throw NotImplementedException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using online.common.services.photon;
// what follows is a stream that will decompress and write to a file on disk.
// arguably this should be implemented in managed .NET code but the idea
// is performance, and also it was easier.
namespace JalleMex
{
    public class BrotliStreamToDisk : Stream
    {
        const int NATIVE_RETURN_CODE_OK = 1;
        const int NATIVE_RETURN_CODE_FAILED = 2;
        
        [DllImport("rhinativehelpers")]
        private static extern IntPtr NGBrotliNativeInit(string filePath, int decodeBufSize);
        [DllImport("rhinativehelpers")]
        private static extern int NGBrotliNativeFeedBuffer(IntPtr handle, IntPtr buffer, int offset, int count);
        [DllImport("rhinativehelpers")]
        private static extern int NGBrotliNativeClose(IntPtr handle);
        [DllImport("rhinativehelpers")]
        private static extern int NGBrotliNativeGetWrittenBytes(IntPtr handle);

        /// <summary>
        /// Zero means not opened or already closed; GetFileSystemWrittenBytes and Dispose check it
        /// before making native calls.
        /// </summary>
        IntPtr nativeHandle = IntPtr.Zero;

        public BrotliStreamToDisk(string filePath, int decodeBufSize)
        {
            nativeHandle = NGBrotliNativeInit(filePath, decodeBufSize);
            if (nativeHandle == IntPtr.Zero)
            {
                throw new IOException(AuthenticatePhotonClientResponse.StopAllConnections("", 8038));
            }
        }

        /// <summary>
        /// Returns 0 once the handle is closed, so read the native count of bytes written to disk
        /// before disposing.
        /// </summary>
        public int GetFileSystemWrittenBytes()
        {
            if (nativeHandle == IntPtr.Zero)
                return 0;
            return NGBrotliNativeGetWrittenBytes(nativeHandle);
        }

        // non write functions
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// fixed pins the array only for the duration of the native call, and offset and count are
        /// passed with the array's base pointer rather than applied here.
        /// </summary>
        public override unsafe void Write(byte[] buffer, int offset, int count)
        {
            int ret = NATIVE_RETURN_CODE_OK;
            fixed (byte* ptr = buffer)
            {
                ret = NGBrotliNativeFeedBuffer(nativeHandle, (IntPtr)ptr, offset, count);
            }

            if (ret != NATIVE_RETURN_CODE_OK)
            {
                NGBrotliNativeClose(nativeHandle);
                nativeHandle = IntPtr.Zero;
                throw new IOException(AuthenticatePhotonClientResponse.StopAllConnections("", 7519));
            }
        }

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override long Length
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Nothing is buffered on the managed side, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {

        }

        public override long Position
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The handle is zeroed before the result is checked, so a second Dispose does not close it
        /// again, even after the first one throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing); // essentially no-op

            if (nativeHandle != IntPtr.Zero)
            {
                int ret = NGBrotliNativeClose(nativeHandle);
                nativeHandle = IntPtr.Zero;
                if (ret != NATIVE_RETURN_CODE_OK)
                {
                    throw new IOException(AuthenticatePhotonClientResponse.StopAllConnections("", 5589));
                }
            }
        }
    }
}
