/*
 * Managed wrapper over a native rectangle object, with helpers that convert between native structs
 * and the managed CornerGradient, CornerRadius and BoundStyle types. Gradients and radii are built
 * from native structs by reading their four corners in clockwise order from top-left. Radii are
 * written back by filling a caller-owned native struct. Pen bound styles map one to one in both
 * directions, and unknown values fall back to Middle.
 */
using System.Drawing;

namespace iHDRuntime.toolkit
{
    public partial class RenderableRectangle : RenderableObject
    {
        private unsafe toolkit.D3DToolkit.iHDRectangle* m_pthis;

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

        /// <summary>
        /// Reads Color1 to Color4 in order into Corner1 to Corner4, so the pointer must reference a
        /// valid native coordinate.
        /// </summary>
        private unsafe CornerGradient BoundGradientFromStruct(D3DToolkit.iHD_BoundGradient.Coordinate* NativeBoundGradientCoord)
        {
            Color Color1 = CppUtils.ColorFromStruct(&NativeBoundGradientCoord->Color1);
            Color Color2 = CppUtils.ColorFromStruct(&NativeBoundGradientCoord->Color2);
            Color Color3 = CppUtils.ColorFromStruct(&NativeBoundGradientCoord->Color3);
            Color Color4 = CppUtils.ColorFromStruct(&NativeBoundGradientCoord->Color4);

            return new CornerGradient(Color1, Color2, Color3, Color4);
        }

        /// <summary>
        /// Each signed native corner is cast to uint, so in an unchecked context -1 becomes
        /// 4294967295.
        /// </summary>
        private unsafe CornerRadius RectCornerRadiusFromStruct(D3DToolkit.iHD_RectCorner* NativeRectCorner)
        {
            return new CornerRadius(
                (uint)NativeRectCorner->TopLeft,
                (uint)NativeRectCorner->TopRight,
                (uint)NativeRectCorner->BottomRight,
                (uint)NativeRectCorner->BottomLeft);
        }

        /// <summary>
        /// Fills the caller's struct in place and returns the same pointer, so the call can be
        /// nested as an argument. The caller owns the memory, and radii above int.MaxValue wrap
        /// negative in an unchecked context.
        /// </summary>
        private unsafe D3DToolkit.iHD_RectCorner* CopyToNative(
            D3DToolkit.iHD_RectCorner* nativeStruct,
            RenderableRectangle.CornerRadius cornerRadius)
        {
            nativeStruct->TopLeft = (int)cornerRadius.TopLeft;
            nativeStruct->TopRight = (int)cornerRadius.TopRight;
            nativeStruct->BottomRight = (int)cornerRadius.BottomRight;
            nativeStruct->BottomLeft = (int)cornerRadius.BottomLeft;

            return nativeStruct;
        }

        /// <summary>
        /// The values are explicit, so reordering members keeps Outset 0, Middle 1 and Inset 2.
        /// Conversions to native go through the switches below, not through these numbers.
        /// </summary>
        public enum BoundStyle
        {
            Inset = 2,
            Middle = 1,
            Outset = 0
        }

        /// <summary>
        /// Any native value other than Inset or Outset, including Middle, yields Middle.
        /// </summary>
        private BoundStyle PenBoundStyleFromNative(D3DToolkit.iHD_PenBoundStyle nativeStyle)
        {
            switch (nativeStyle)
            {
                case D3DToolkit.iHD_PenBoundStyle.iHD_PenBoundStyleInset:
                    return BoundStyle.Inset;
                case D3DToolkit.iHD_PenBoundStyle.iHD_PenBoundStyleOutset:
                    return BoundStyle.Outset;
                case D3DToolkit.iHD_PenBoundStyle.iHD_PenBoundStyleMiddle:
                default:
                    return BoundStyle.Middle;
            }
        }

        /// <summary>
        /// Out-of-range values, such as (BoundStyle)7, also map to the native Middle style.
        /// </summary>
        private D3DToolkit.iHD_PenBoundStyle PenBoundStyleToNative(BoundStyle style)
        {
            switch (style)
            {
                case BoundStyle.Inset:
                    return D3DToolkit.iHD_PenBoundStyle.iHD_PenBoundStyleInset;
                case BoundStyle.Outset:
                    return D3DToolkit.iHD_PenBoundStyle.iHD_PenBoundStyleOutset;
                case BoundStyle.Middle:
                default:
                    return D3DToolkit.iHD_PenBoundStyle.iHD_PenBoundStyleMiddle;
            }
        }

        /// <summary>
        /// These are get-only auto-properties, so they can be set only in a constructor or
        /// initializer.
        /// </summary>
        public string BrushImage { get; }

        public Rectangle BoundRectangle { get; }

        public Color BrushColor { get; }

        public class CornerGradient
        {
            // Corners in clock-wise numbering, starting from top-left being #1
            public Color Corner1;
            public Color Corner2;
            public Color Corner3;
            public Color Corner4;

            public CornerGradient(Color c1, Color c2, Color c3, Color c4)
            {
                Corner1 = c1;
                Corner2 = c2;
                Corner3 = c3;
                Corner4 = c4;
            }

            /// <summary>
            /// Gives all four corners one color, which makes a flat fill.
            /// </summary>
            public CornerGradient(Color c)
            {
                Corner1 = c;
                Corner2 = c;
                Corner3 = c;
                Corner4 = c;
            }
        }

        public class CornerRadius
        {
            // Corners in clock-wise numbering, starting from top-left being #1
            public uint TopLeft;
            public uint TopRight;
            public uint BottomRight;
            public uint BottomLeft;

            /// <summary>
            /// Parameters follow the clockwise order, so c3 is BottomRight, not BottomLeft.
            /// </summary>
            public CornerRadius(uint c1, uint c2, uint c3, uint c4)
            {
                TopLeft = c1;
                TopRight = c2;
                BottomRight = c3;
                BottomLeft = c4;
            }

            /// <summary>
            /// Puts the same radius on every corner.
            /// </summary>
            public CornerRadius(uint radius)
            {
                TopLeft = radius;
                TopRight = radius;
                BottomRight = radius;
                BottomLeft = radius;
            }
        }
    }
}
