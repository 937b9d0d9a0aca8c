/*
 * Checks RenderSession's image and texture handling and its device and level control,
 * D3DRenderer's cursor, and RenderableObjectStack. The constructor writes a 7 x 5 PNG to a fresh
 * temporary directory, with one colored pixel at (2, 3), and keeps its file URL. It then builds a
 * 640 x 480 session on a ProtectedContent; Dispose releases the session and the content and
 * deletes the directory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using iHDRuntime.toolkit;
using Xunit;

public unsafe class RenderTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly string imageUrl;
    readonly ProtectedContent content = new ProtectedContent(null);
    readonly RenderSession session;

    public RenderTests()
    {
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, "pic.png");
        using (var bitmap = new Bitmap(7, 5))
        {
            bitmap.SetPixel(2, 3, Color.FromArgb(255, 10, 20, 30));
            bitmap.Save(path, ImageFormat.Png);
        }
        imageUrl = new Uri(path).AbsoluteUri;
        session = new RenderSession(content, 640, 480);
    }

    public void Dispose()
    {
        session.Dispose();
        content.Dispose();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void LoadsAnImageAndSavesItAsPng()
    {
        string saved = Path.Combine(dir, "saved.png");
        using (var image = (Bitmap)session.LoadImage(imageUrl))
        {
            Assert.Equal(new Size(7, 5), image.Size);
            // The pixel keeps its exact color after loading, so the PNG round trip loses nothing.
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), image.GetPixel(2, 3).ToArgb());
            Assert.True(session.SaveBitmap(image, saved));
            Assert.False(session.SaveBitmap(image, Path.Combine(dir, "no", "such", "dir.png")));
        }
        using (var image = session.LoadImage(saved))
            Assert.Equal(new Size(7, 5), image.Size);
        // A missing image raises the same ContentException as ProtectedContent's own reads.
        Assert.Throws<ProtectedContent.ContentException>(() => session.LoadImage(imageUrl + ".missing"));
    }

    [Fact]
    public void TextureMetricsExistOnlyWhileLoaded()
    {
        // Metrics exist only while the texture is loaded, and they give the image's size in pixels
        // as unsigned values.
        Assert.Null(session.QueryMetrics(imageUrl));
        session.LoadTexture(imageUrl);
        Dimensions size = session.QueryMetrics(imageUrl).Value;
        Assert.Equal(7u, size.Width);
        Assert.Equal(5u, size.Height);
        session.UnloadTexture(imageUrl);
        Assert.Null(session.QueryMetrics(imageUrl));
    }

    [Fact]
    public void SessionDrivesItsDeviceAndLevelControl()
    {
        int processed;
        // The address of a local byte serves as the frame pointer.
        byte frame;
        session.SetDimensions(4, 3);
        session.SetOption(true);
        session.ApplyLevel((int)Level.High);
        // Processing fails before BeginScene because the device is not inside a scene.
        Assert.False(session.TryProcess(&frame, &processed));
        session.BeginScene();
        Assert.True(session.TryProcess(&frame, &processed));
        // A 4 x 3 device processes 4 * 3 = 12 pixels.
        Assert.Equal(12, processed);
        session.EndScene();
        // Row 2 of 32-bit pixels at width 4 starts at 2 * 4 * 4 = 32 bytes.
        Assert.Equal(32, session.ComputeOffset(2));
        Assert.Equal(1, session.Device->Scenes);
        Assert.Equal(1, session.Device->Option);
        Assert.Equal((int)Level.High, session.LevelControl->Level);
        // Dispose clears both native pointers, and a second Dispose must not throw.
        session.Dispose();
        Assert.True(session.Device == null && session.LevelControl == null);
        session.Dispose();
    }

    [Fact]
    public void CursorKeepsPositionRegionAndVisibility()
    {
        using (var renderer = new D3DRenderer(content, 640, 480))
        {
            CursorController cursor = renderer.GetCursor();
            cursor.SetPosition(3, 4);
            cursor.SetRegion(1, 2, 30, 40);
            // SetRegion takes x, y, height, width in that order, so 30 lands in regionHeight and
            // 40 in regionWidth.
            Assert.Equal(new uint[] { 3, 4, 1, 2, 30, 40 }, new[] { cursor.CursorX, cursor.CursorY, cursor.regionX, cursor.regionY, cursor.regionHeight, cursor.regionWidth });
            // With no URI set, CursorURI is an empty string.
            Assert.Equal("", cursor.CursorURI);
            cursor.visible = true;
            Assert.True(cursor.visible);
            cursor.visible = false;
            Assert.False(cursor.visible);
        }
    }

    [Fact]
    public void StackHoldsRenderersUntilResetAndIsRendered()
    {
        using (var first = new D3DRenderer(content, 640, 480))
        using (var second = new D3DRenderer(content, 640, 480))
        using (var stack = new RenderableObjectStack())
        {
            stack.AddRenderer(first);
            Assert.Equal(1u, stack.GetCount());
            // Contains matches a renderer by its native Id, while ContainsRenderer matches the
            // renderer object itself.
            Assert.True(stack.Contains(first.GetNativeRenderer()->Id));
            Assert.False(stack.Contains(second.GetNativeRenderer()->Id));
            Assert.True(stack.ContainsRenderer(first));
            Assert.False(stack.ContainsRenderer(second));
            // The second renderer can render a stack it is not on; this counts one frame and
            // records that the stack held one renderer.
            second.Render(stack);
            Assert.Equal(1, second.GetNativeRenderer()->Frames);
            Assert.Equal(1, second.GetNativeRenderer()->LastStackCount);
            // Reset empties the stack, so the first renderer is no longer found on it.
            stack.Reset();
            Assert.Equal(0u, stack.GetCount());
            Assert.False(stack.ContainsRenderer(first));
        }
    }
}
