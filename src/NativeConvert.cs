/*
 * Converts between native structs and System.Drawing values by reading or writing 4-byte int or
 * float fields at fixed byte offsets from the given pointer, alongside one uri normalizer.
 */
using System;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Drawing;

unsafe class NativeConvert
{
    public static string NormalizeUri(string uri)
    {
        // The uri is parsed and reformatted before the whole string is lowercased, so null or
        // relative input throws from the Uri constructor.
        return new Uri(uri).ToString().ToLowerInvariant();
    }

    public static Rectangle ReadRectangle(NativeRect* rect)
    {
        int left = *(int*)rect;
        int top = *(int*)((byte*)rect + 4);
        // The native layout is left, top, right, bottom; for example, left 10 and right 50 give
        // width 40.
        return new Rectangle(left, top, *(int*)((byte*)rect + 8) - left, *(int*)((byte*)rect + 12) - top);
    }

    public static Point ReadPoint(NativePoint* point)
    {
        return new Point(*(int*)point, *(int*)((byte*)point + 4));
    }

    public static NativeColor* WriteColor(NativeColor* target, Color color)
    {
        *(float*)target = (float)(color.R / 255d);
        *(float*)((byte*)target + 4) = (float)(color.G / 255d);
        *(float*)((byte*)target + 8) = (float)(color.B / 255d);
        *(float*)((byte*)target + 12) = (float)(color.A / 255d);
        return target;
    }

    public static Color ReadColor(NativeColor* color)
    {
        // Channels are stored as R, G, B, A floats in 0..1, but FromArgb takes alpha first; 0.5
        // becomes (int)127.5 = 127.
        return Color.FromArgb((int)(*(float*)((byte*)color + 12) * 255d), (int)(*(float*)color * 255d), (int)(*(float*)((byte*)color + 4) * 255d), (int)(*(float*)((byte*)color + 8) * 255d));
    }

    public static Size ReadSize(NativeSize* size)
    {
        return new Size(*(int*)size, *(int*)((byte*)size + 4));
    }

    public static string ReadString(NativeText* text)
    {
        // The first field is a native pointer to a null-terminated UTF-16 buffer.
        return new string(*(char**)text);
    }
}
