/*
 * Checks ScriptEngine. Stored options become native string globals only on Initialize, a repeated
 * option name is rejected, and references are counted per object. It also checks that DateObject
 * gives milliseconds since the Unix epoch in UTC.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using iHDRuntime.toolkit.dscript;
using Xunit;

public unsafe class ScriptTests
{
    [Fact]
    public void InitializeDefinesTheStoredGlobalsAsScriptStrings()
    {
        using (var engine = new ScriptEngine("test", "", false, ""))
        {
            // The values false, null, DBNull and "menu" become the script strings "false",
            // "undefined", "null" and "menu".
            engine.SetOption("flag", false);
            engine.SetOption("missing", null);
            engine.SetOption("empty", DBNull.Value);
            engine.SetOption("name", "menu");
            Assert.True(engine.GetNativeContext() == null);
            engine.Initialize();
            NativeContext* context = engine.GetNativeContext();
            var globals = new Dictionary<string, string>();
            for (int i = 0; i < context->GlobalCount; i++)
                globals.Add(new string(context->GlobalNames[i]), new string(context->GlobalValues[i]));
            Assert.Equal(new Dictionary<string, string> { { "flag", "false" }, { "missing", "undefined" }, { "empty", "null" }, { "name", "menu" } }, globals);
            // The context is null again after Dispose; the using block then disposes the engine a
            // second time.
            engine.Dispose();
            Assert.True(engine.GetNativeContext() == null);
        }
    }

    [Fact]
    public void DuplicateGlobalNameThrows()
    {
        using (var engine = new ScriptEngine("test", "", false, ""))
        {
            engine.SetOption("a", 1);
            // Assert.Throws matches the exact type, so the duplicate must raise a plain Exception
            // and not a subclass.
            Assert.Throws<Exception>(() => engine.SetOption("a", 2));
        }
    }

    [Fact]
    public void ReferencesAreCountedAndDroppedAtZero()
    {
        using (var engine = new ScriptEngine("test", "", false, ""))
        {
            // Reads the private references dictionary by reflection to see the counts directly.
            var references = (Dictionary<object, uint>)typeof(ScriptEngine).GetField("references", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
            object host = new object();
            // Releasing an object that was never added is tolerated. After two adds and two
            // releases the entry is removed entirely, rather than left at 0.
            engine.ReleaseReference(host);
            engine.AddReference(host);
            engine.AddReference(host);
            Assert.Equal(2u, references[host]);
            engine.ReleaseReference(host);
            engine.ReleaseReference(host);
            Assert.Empty(references);
        }
    }

    [Fact]
    public void DateObjectGivesMillisecondsSince1970Utc()
    {
        var utc = new DateObject(new DateTime(1970, 1, 2, 0, 0, 1, DateTimeKind.Utc));
        // One day and one second after the epoch is (86400 + 1) * 1000 = 86401000 milliseconds.
        // Building a DateObject from the same DateTime again gives an equal object.
        Assert.Equal(86401000d, utc.ECMADateValue);
        Assert.Equal(utc, new DateObject(utc.DateTime));
        Assert.True(ScriptEngine.IsDateObject(utc));
    }
}
