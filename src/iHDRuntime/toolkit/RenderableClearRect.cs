/*
 * Managed wrapper over a native clear-screen object, holding a get-only rectangle and releasing
 * native state on explicit disposal.
 */
using System.Drawing;

namespace iHDRuntime.toolkit
{
    public partial class RenderableClearRect : RenderableObject
    {
        private unsafe toolkit.D3DToolkit.iHDClearScreen* m_pthis;

        public Rectangle Rectangle { get; }

        /// <summary>
        /// The finalizer path (disposing false) never calls ReleaseNative.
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
