/*
 * Checks NativeConvert's copies between native structs and System.Drawing values and its reading
 * of native strings. It also checks MemoryStreamAdapter, which serves a managed stream through the
 * player's IiHDStream calls, including the error codes it returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using InteractivePlayerLib;
using Xunit;

public unsafe class ConvertTests
{
    [Fact]
    public void NativeStructsConvertToDrawingTypes()
    {
        var rect = new NativeRect { Left = 10, Top = 20, Right = 50, Bottom = 25 };
        // Right and Bottom are edges, not sizes, so the width is 50 - 10 = 40 and the height is 25
        // - 20 = 5.
        Assert.Equal(new Rectangle(10, 20, 40, 5), NativeConvert.ReadRectangle(&rect));
        var point = new NativePoint { X = 3, Y = -4 };
        Assert.Equal(new Point(3, -4), NativeConvert.ReadPoint(&point));
        var size = new NativeSize { Width = 6, Height = 7 };
        Assert.Equal(new Size(6, 7), NativeConvert.ReadSize(&size));
        NativeColor color;
        // Channels become floats from 0 to 1, so 0 maps to 0 and 255 maps to 1. The round trip
        // gives back the same ARGB value, so 128 survives the conversion too.
        NativeConvert.WriteColor(&color, Color.FromArgb(255, 0, 128, 255));
        Assert.Equal(0f, color.R);
        Assert.Equal(1f, color.B);
        Assert.Equal(Color.FromArgb(255, 0, 128, 255).ToArgb(), NativeConvert.ReadColor(&color).ToArgb());
        Assert.Equal("http://host/a/b", NativeConvert.NormalizeUri("HTTP://Host/A/B"));
    }

    [Fact]
    public void ReadStringFollowsAFullNativePointer()
    {
        IntPtr text = Marshal.StringToHGlobalUni("cursor.png");
        try
        {
            var native = new NativeText { Text = (char*)text };
            Assert.Equal("cursor.png", NativeConvert.ReadString(&native));
        }
        finally { Marshal.FreeHGlobal(text); }
    }

    [Fact]
    public void MemoryStreamAdapterReadsIntoANativeBuffer()
    {
        var adapter = new MemoryStreamAdapter(new MemoryStream(new byte[] { 1, 2, 3 }));
        IntPtr buffer = Marshal.AllocHGlobal(8);
        try
        {
            int read;
            Assert.Equal(ErrorCodes.Success, adapter.Read(buffer, 8, out read));
            Assert.Equal(3, read);
            // Only 3 bytes were read into an 8-byte buffer that AllocHGlobal does not clear. The
            // mask keeps just those bytes, which read little-endian as 0x030201.
            Assert.Equal(0x030201, Marshal.ReadInt32(buffer) & 0xFFFFFF);
            long position;
            // The adapter refuses both seek and write with NotSupported; after Close, CanRead is 0
            // and Read returns InvalidRequest.
            Assert.Equal(ErrorCodes.NotSupported, adapter.Seek(InteractivePlayerLib.SeekOrigin.Begin, 0, out position));
            Assert.Equal(ErrorCodes.NotSupported, adapter.Write(buffer, 1));
            adapter.Close();
            Assert.Equal(0, adapter.CanRead);
            Assert.Equal(ErrorCodes.InvalidRequest, adapter.Read(buffer, 8, out read));
        }
        finally { Marshal.FreeHGlobal(buffer); }
    }
}
