/*
 * Holds an image's actual width and height as unsigned values.
 */
namespace iHDRuntime.toolkit
{
    public class D3DImageInfo
    {
        public uint m_ActualWidth = 0;
        public uint m_ActualHeight = 0;
    }
}
