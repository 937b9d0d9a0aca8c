/*
 * Managed wrapper over a native bitmap object. The readiness flags and opacity go to the native
 * object through d3dToolkit on every access, while the source and destination rectangles live only
 * on the managed side.
 */
using System.Drawing;

namespace iHDRuntime.toolkit
{
    public partial class RenderableBitmap : RenderableObject
    {
        private unsafe toolkit.D3DToolkit.iHDBitmap* m_pthis;

        public unsafe bool IsUpdateBitmapRequired
        {
            get { return d3dToolkit.RenderableBitmap_IsUpdateBitmapRequired(m_pthis); }
        }

        public unsafe bool IsReadyForRendering
        {
            get { return d3dToolkit.RenderableBitmap_IsReadyForRendering(m_pthis); }
        }

        public unsafe float Opacity
        {
            get { return d3dToolkit.RenderableObject_Opacity(m_pthis); }
            set { d3dToolkit.RenderableObject_Opacity(m_pthis, value); }
        }

        public Rectangle SourceRect { get; set; }

        public Rectangle DestinationRect { get; set; }

        /// <summary>
        /// Explicit disposal releases the native object first, and the finally still runs base
        /// disposal if that release throws. The finalizer path skips the release.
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
