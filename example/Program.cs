// The player's part, on files of the user's: Example.exe <text-or-xml-url> <image-url> <output.png>
using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;
using InteractivePlayerLib;
using iHDRuntime.toolkit;

class PlayerIO : IiHDIO
{
}

static unsafe class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: mono Example.exe <text-or-xml-url> <image-url> <output.png>");
            return 2;
        }
        Trace.Listeners.Add(new ConsoleTraceListener());
        ScriptEngine.InitializeRuntime();
        try
        {
            using (var content = new ProtectedContent(new PlayerIO()))
            using (var session = new RenderSession(content, 640, 480))
            using (var renderer = new D3DRenderer(content, 640, 480))
            using (var stack = new RenderableObjectStack())
            using (var engine = new ScriptEngine("example", "", false, ""))
            {
                // The whole first file is read as text. If the trimmed text starts with '<', it is
                // taken as XML and loaded a second time, without whitespace nodes, and the title
                // becomes the root element's name; for example "<menu>…" gives "menu". Any other
                // text is used as the title as it is.
                string title = content.ReadText(args[0]).Trim();
                if (title.StartsWith("<"))
                {
                    var dom = new XmlDocument();
                    content.LoadXmlFile(args[0], dom, false);
                    title = dom.DocumentElement.Name;
                    Console.WriteLine("XML root element: " + title);
                }
                else
                    Console.WriteLine("text: " + title);

                using (Image image = session.LoadImage(args[1]))
                {
                    Console.WriteLine("image: " + image.Width + " x " + image.Height);
                    // The texture is loaded and then unloaded, so the first metrics line shows the
                    // image's size and the second shows "not loaded", because QueryMetrics gives
                    // null once the texture is unloaded.
                    session.LoadTexture(args[1]);
                    Console.WriteLine("texture metrics: " + Metrics(session.QueryMetrics(args[1])));
                    session.UnloadTexture(args[1]);
                    Console.WriteLine("after unloading: " + Metrics(session.QueryMetrics(args[1])));
                    // SaveBitmap reports success as a bool, printed here as True or False; saving
                    // into a directory that does not exist reports false rather than throwing.
                    Console.WriteLine("saved " + args[2] + ": " + session.SaveBitmap(new Bitmap(image), args[2]));
                }

                CursorController cursor = renderer.GetCursor();
                cursor.SetPosition(120, 80);
                Console.WriteLine("cursor: " + cursor.CursorX + ", " + cursor.CursorY);

                // The renderer is put on the stack before it renders the stack, so the count
                // printed afterwards is 1.
                stack.AddRenderer(renderer);
                renderer.Render(stack);
                Console.WriteLine("stack count after rendering: " + stack.GetCount());

                // Options are only stored at this point; Initialize turns them into native
                // globals, and the native context stays null until Initialize has run.
                engine.SetOption("title", title);
                engine.SetOption("autoplay", true);
                engine.Initialize();
                NativeContext* context = engine.GetNativeContext();
                // The names and values are parallel arrays of native UTF-16 pointers, with
                // GlobalCount entries each; new string(char*) reads each one up to its terminating
                // null.
                for (int i = 0; i < context->GlobalCount; i++)
                    Console.WriteLine("global " + new string(context->GlobalNames[i]) + " = " + new string(context->GlobalValues[i]));
            }
        }
        catch (ProtectedContent.ContentException e)
        {
            // Only content errors are caught, and they exit with 1; usage errors exit with 2 and
            // success with 0. Any other exception leaves Main uncaught.
            Console.Error.WriteLine("content error (" + e.ErrorCode + "): " + e.Message);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// A null result becomes "not loaded"; otherwise the text is "width x height", for example "7 x
    /// 5".
    /// </summary>
    static string Metrics(Dimensions? size)
    {
        return size.HasValue ? size.Value.Width + " x " + size.Value.Height : "not loaded";
    }
}
