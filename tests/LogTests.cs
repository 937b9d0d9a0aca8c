/*
 * Checks what Log writes to Trace listeners: a prefix for each severity, aligned continuation
 * lines, update marks that appear on one line only, and how null text, null data and bad formats
 * are handled. Each test captures the output through a temporary listener that is attached only
 * while its logging calls run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using iHDRuntime.util;
using Xunit;

// Log's lines and update marks are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LogTests
{
    /// <summary>
    /// Keeps only whole lines. Lines starting with "iHD: hour" are left out, so counts and indexes
    /// match each test's own calls.
    /// </summary>
    class Lines : TraceListener
    {
        public readonly List<string> All = new List<string>();
        public override void Write(string message) { }
        public override void WriteLine(string message) { if (!message.StartsWith("iHD: hour")) All.Add(message); }
    }

    /// <summary>
    /// The listener is removed in finally, so a throwing action does not leave it attached to later
    /// tests.
    /// </summary>
    internal static List<string> Capture(Action log)
    {
        var lines = new Lines();
        Trace.Listeners.Add(lines);
        try { log(); }
        finally { Trace.Listeners.Remove(lines); }
        return lines.All;
    }

    [Fact]
    public void EachSeverityHasItsPrefixAndContinuationLinesAlign()
    {
        var lines = Capture(() => {
            Log.Error("e {0}", 1);
            Log.Warning("w");
            Log.Notice("n");
            Log.Debug("d\nsecond");
            Log.Trace("t");
            Log.Status("s");
            new ContextLog("ctx").Trace("c");
        });
        // Seven calls write eight lines, because Debug's newline splits its text into two lines.
        // The second line gets a blank severity prefix and a "| " before its text, at the same
        // column as the first line's text.
        Assert.Equal(8, lines.Count);
        string[] prefixes = { "iHD: E ", "iHD: W ", "iHD: N ", "iHD: D ", "iHD:     ", "iHD: T ", "iHD: S ", "iHD: T " };
        for (int i = 0; i < prefixes.Length; i++)
            Assert.StartsWith(prefixes[i], lines[i]);
        Assert.EndsWith(" e 1", lines[0]);
        // ContextLog puts its name and a colon before the message, as in "ctx: c".
        Assert.EndsWith(" ctx: c", lines[7]);
        Assert.EndsWith("| second", lines[4]);
        Assert.Equal(lines[3].Length - "d".Length, lines[4].Length - "second".Length);
    }

    [Fact]
    public void EachUpdateMarkShowsOnTheNextLineOnly()
    {
        var lines = Capture(() => {
            Log.set_NAV_Frames(1, 2);
            Log.Warning("nav");
            Log.set_iHD_Frames(1, 2);
            Log.Warning("cycle");
            Log.set_iHD_Update();
            Log.Warning("update");
            Log.Warning("none");
        });
        // Each set_ call marks only the line that follows. NAV frames put '*' in the first mark
        // column, iHD frames put '^' in the second, and an update puts '+' in the third; the
        // fourth line has only blanks.
        Assert.EndsWith("*   nav", lines[0]);
        Assert.EndsWith(" ^  cycle", lines[1]);
        Assert.EndsWith("  + update", lines[2]);
        Assert.EndsWith("    none", lines[3]);
    }

    [Fact]
    public void NullTextOrDataIsAnErrorAndABadFormatIsKept()
    {
        var lines = Capture(() => {
            // Null text and null data are each logged at Error level, and null text ends in "
            // null". A format whose index exceeds the arguments stays at Warning with its text
            // left unformatted.
            Log.Warning(null);
            Log.Warning("no data", null);
            Log.Warning("bad {1}", 1);
        });
        Assert.StartsWith("iHD: E ", lines[0]);
        Assert.EndsWith(" null", lines[0]);
        Assert.StartsWith("iHD: E ", lines[1]);
        Assert.StartsWith("iHD: W ", lines[2]);
        Assert.EndsWith(" bad {1}", lines[2]);
    }
}
