/*
 * Wraps a native image-stream object together with a managed Stream. ReadFromStream copies bytes
 * from that Stream into a caller's native buffer, and the native object answers whether its last
 * byte was read.
 */
using System.Drawing;
using System.IO;

namespace iHDRuntime.toolkit
{
    public partial class RenderableImageStream : RenderableObject
    {
        private unsafe toolkit.D3DToolkit.iHDImageStream* m_pthis;

        private Stream m_imageStream;

        /// <summary>
        /// Reads through a temporary managed array, then copies only the bytes actually read. For
        /// example, asking for 4096 with 1000 left copies and returns 1000, and at end of stream it
        /// returns 0 and writes nothing. bufferPtr must have room for bufferPtrCount bytes.
        /// </summary>
        private unsafe int ReadFromStream(byte* bufferPtr, int bufferPtrCount)
        { // the returned value is the amount actually read.
            int bytesActuallyRead;
            int i;

            byte[] bufferManaged = new byte[bufferPtrCount];
            bytesActuallyRead = m_imageStream.Read(bufferManaged, 0, bufferPtrCount);
            if (bytesActuallyRead > 0)
            {
                for (i = 0; i < bytesActuallyRead; i++)
                    bufferPtr[i] = bufferManaged[i];
            }

            return bytesActuallyRead;
        }

        public unsafe bool WriteStreamIsLastByteRead()
        {
            return d3dToolkit.RenderableImageStream_WriteStreamIsLastByteRead(m_pthis);
        }

        public unsafe bool DoScale
        {
            get { return d3dToolkit.RenderableImage_DoScale(m_pthis); }
        }

        public unsafe float Opacity
        {
            get { return d3dToolkit.RenderableObject_Opacity(m_pthis); }
        }

        public Rectangle SourceRect { get; }

        public Rectangle DestinationRect { get; }

        public Point DestinationPos { get; }


        /// <summary>
        /// Same disposal order as the other renderables: native release first, then base disposal.
        /// </summary>
        protected override unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseNative();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
