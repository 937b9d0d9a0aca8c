/*
 * Checks how ProtectedContent reads the user's files, given either a file URL or a plain path: as
 * text, as XML with or without whitespace nodes, as a read-only stream, and with a content error
 * when the file is missing. It also checks the static URI helpers. Each test instance gets a fresh
 * temporary directory, which the constructor creates and Dispose deletes with everything in it.
 * Each instance also gets a ProtectedContent built with a null player I/O object, which Dispose
 * releases before the directory is removed.
 */
using System;
using System.IO;
using System.Xml;
using iHDRuntime.toolkit;
using Xunit;

public class ContentTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly ProtectedContent content = new ProtectedContent(null);

    public ContentTests() { Directory.CreateDirectory(dir); }

    public void Dispose()
    {
        content.Dispose();
        Directory.Delete(dir, true);
    }

    string Url(string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return new Uri(path).AbsoluteUri;
    }

    [Fact]
    public void ReadsTextByFileUrlAndByPath()
    {
        string url = Url("a.txt", "hello\nworld");
        Assert.Equal("hello\nworld", content.ReadText(url));
        Assert.Equal("hello\nworld", content.ReadText(Path.Combine(dir, "a.txt")));
    }

    [Fact]
    public void LoadsXmlWithoutItsDeclarationAndKeepsWhitespaceOnlyWhenAsked()
    {
        string url = Url("menu.xml", "<?xml version=\"1.0\"?>\n<menu>\n  <item/>\n</menu>");
        var kept = new XmlDocument();
        content.LoadXmlFile(url, kept, true);
        var dropped = new XmlDocument();
        content.LoadXmlFile(url, dropped, false);
        // When whitespace is dropped, the document's first child is the menu element, so the XML
        // declaration is not kept as a node.
        Assert.Equal(XmlNodeType.Element, dropped.FirstChild.NodeType);
        // With whitespace kept, menu has three children: the whitespace before item, item itself,
        // and the whitespace after it. Dropping whitespace leaves only item.
        Assert.Equal(3, kept.DocumentElement.ChildNodes.Count);
        Assert.Equal(1, dropped.DocumentElement.ChildNodes.Count);
    }

    [Fact]
    public void StreamReadsAndSeeksButDoesNotWrite()
    {
        using (Stream stream = content.GetStream(Url("b.bin", "0123456789")))
        {
            Assert.Equal(10, stream.Length);
            stream.Position = 4;
            var buffer = new byte[8];
            // From position 4 of the 10 bytes only 6 remain, so asking for 8 returns 6, written to
            // buffer[2..7]. The next read is at the end and returns 0. Seeking -3 from the end
            // lands on 10 - 3 = 7.
            Assert.Equal(6, stream.Read(buffer, 2, 8));
            Assert.Equal("456789", System.Text.Encoding.ASCII.GetString(buffer, 2, 6));
            Assert.Equal(0, stream.Read(buffer, 0, 8));
            Assert.Equal(7, stream.Seek(-3, SeekOrigin.End));
            Assert.False(stream.CanWrite);
            Assert.Throws<NotSupportedException>(() => stream.Write(buffer, 0, 1));
        }
    }

    [Fact]
    public void MissingUrlThrowsContentError()
    {
        // The file is never written, so every read path fails with IOError, and the message names
        // the URL.
        string url = new Uri(Path.Combine(dir, "missing.xml")).AbsoluteUri;
        var e = Assert.Throws<ProtectedContent.ContentException>(() => content.ReadText(url));
        Assert.Equal(InteractivePlayerLib.ErrorCodes.IOError, e.ErrorCode);
        Assert.Contains(url, e.Message);
        Assert.Throws<ProtectedContent.ContentException>(() => content.LoadXmlFile(url, new XmlDocument(), false));
        Assert.Throws<ProtectedContent.ContentException>(() => content.GetContentStream(url));
    }

    [Fact]
    public void UriHelpers()
    {
        // For a URL the parent keeps its trailing slash; for a plain path it uses the platform
        // separator and has no trailing one. CombineUri adds a slash only when the base lacks one,
        // an empty base gives the name alone, and NormalizeUri lowercases the whole URL, path
        // included.
        Assert.Equal("file:///disc/menus/", ProtectedContent.GetParentUri("file:///disc/menus/main.xml"));
        Assert.Equal(Path.Combine("disc", "menus"), ProtectedContent.GetParentUri(Path.Combine("disc", "menus", "main.xml")));
        Assert.Equal("main.xml", ProtectedContent.GetUriFileName("file:///disc/menus/main.xml"));
        Assert.Equal("a/b", ProtectedContent.CombineUri("a", "b"));
        Assert.Equal("a/b", ProtectedContent.CombineUri("a/", "b"));
        Assert.Equal("b", ProtectedContent.CombineUri("", "b"));
        Assert.Equal("file:///disc/main.xml", ProtectedContent.NormalizeUri("FILE:///Disc/Main.XML"));
    }
}
