using System;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Drawing;

unsafe class NativeConvert
{
    public static string NormalizeUri(string c)
    {
        // Parsing through Uri then lowercasing means two spellings that differ only in case or
        // escaping compare equal; a relative or malformed string throws UriFormatException.
        return new Uri(c).ToString().ToLowerInvariant();
    }

    public static Rectangle ReadRectangle(NativeRect* c)
    {
        int g;
        int k = *(int*)((byte*)c + 4);
        g = *(int*)c;
        // Native rectangles store left, top, right, bottom as four ints; width and height are
        // derived, e.g. left 10, right 50 gives width 40.
        Rectangle ag = new Rectangle(g, k, *(int*)((byte*)c + 8) - g, *(int*)((byte*)c + 12) - k);
        return ag;
    }

    public static Point ReadPoint(NativePoint* c)
    {
        Point g = new Point(*(int*)c, *(int*)((byte*)c + 4));
        return g;
    }

    public static NativeColor* WriteColor(NativeColor* c, Color g)
    {
        float k, ag, ai;
        // Each 0..255 channel becomes a 0..1 float, e.g. 128 gives about 0.502; native layout is
        // R, G, B, A at offsets 0, 4, 8, 12.
        float ak = (float)(g.R / 255d);
        ai = (float)(g.G / 255d);
        ag = (float)(g.B / 255d);
        k = (float)(g.A / 255d);
        *(float*)c = ak;
        *(float*)((byte*)c + 4) = ai;
        *(float*)((byte*)c + 8) = ag;
        *(float*)((byte*)c + 12) = k;
        return c;
    }

    public static Color ReadColor(NativeColor* c)
    {
        // Truncating instead of rounding can lose one step on a round trip, e.g. 0.502 * 255 =
        // 128.01 gives 128, but slight float error below a whole value drops it by one; values
        // outside 0..1 make FromArgb throw.
        return Color.FromArgb((int)(*(float*)((byte*)c + 12) * 255d), (int)(*(float*)c * 255d), (int)(*(float*)((byte*)c + 4) * 255d), (int)(*(float*)((byte*)c + 8) * 255d));
    }

    public static Size ReadSize(NativeSize* c)
    {
        Size g = new Size(*(int*)c, *(int*)((byte*)c + 4));
        return g;
    }

    public static string ReadString(NativeText* c)
    {
        // The first field is a native pointer to a null-terminated UTF-16 buffer.
        return new string(*(char**)c);
    }
}
