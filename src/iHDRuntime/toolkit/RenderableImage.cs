/*
 * Read-only managed view of a native image object. The URI, scale flag and opacity are fetched
 * from the native object on each access, with the URI converted from an unmanaged string, while
 * the rectangles and position are get-only.
 */
using System.Drawing;

namespace iHDRuntime.toolkit
{
    public partial class RenderableImage : RenderableObject
    {
        private unsafe toolkit.D3DToolkit.iHDImage* m_pthis;

        public unsafe string Uri
        {
            get { return CppUtils.StringFromUnmanagedString(d3dToolkit.RenderableImage_Uri(m_pthis)); }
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
        /// ReleaseNative runs only on explicit disposal, and the finally makes base disposal happen
        /// even if it throws.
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
