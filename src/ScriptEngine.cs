/*
 * Keeps the host side of a script engine: named globals, a per-object reference count, accumulated
 * text, and a native context and state block. The constructor sets up only managed state and an
 * engine id. Initialize then creates the native blocks and defines each stored global as a string
 * from ToScriptString, so globals added with SetOption after Initialize are stored but never
 * defined. Dispose frees the native blocks; DisposeCore(false) frees nothing and only logs an
 * error.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using iHDRuntime.util;
using iHDRuntime.toolkit.dscript;

unsafe public partial class ScriptEngine : ISessionState, IDisposable
{
    public static unsafe void InitializeRuntime()
    {
        NativeModule.InitRuntime();
    }

    public virtual void SetText(string name, string text)
    {
        // The name is ignored. Non-empty text is appended to what came before, so "a" then "b"
        // leaves "ab", while null or empty input leaves the text unchanged.
        if (!string.IsNullOrEmpty(text))
        {
            this.text = this.text + text;
        }
    }

    public virtual void Reset()
    {
    }

    public virtual void SetOption(string name, object value)
    {
        // A repeated name throws instead of overwriting, which keeps each global defined once by
        // ApplyGlobals.
        if (this.globals.ContainsKey(name))
        {
            throw new Exception("JSEngine global environment variable named '" + name + "' was added twice");
        }
        this.globals.Add(name, value);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsReady()
    {
        return true;
    }

    public virtual void RemoveOption(string name)
    {
        // This only logs the name; the entry stays in globals.
        Log.Debug("JS: " + name);
    }

    /// <summary>
    /// Both arguments are ignored, and only SetOption stores a global.
    /// </summary>
    public virtual void AddOption(string name, object value)
    {
    }

    public void AddReference(object hostObject)
    {
        uint count;
        // The first add of an object stores 1, and each later add of an equal object raises the
        // count by one.
        if (!this.references.TryGetValue(hostObject, out count))
        {
            this.references[hostObject] = 1;
        }
        else
        {
            this.references[hostObject] = count + 1;
        }
    }

    public void ReleaseReference(object hostObject)
    {
        uint count;
        if (this.references.TryGetValue(hostObject, out count))
        {
            // Objects not in the table are ignored. At count 1 the entry is removed instead of
            // dropping to 0, so two adds need two releases before the object leaves.
            if (count == 1)
            {
                this.references.Remove(hostObject);
            }
            else
            {
                this.references[hostObject] = count - 1;
            }
        }
    }

    public int EngineId
    {
        get
        {
            return this.engineId;
        }
    }
    
    private unsafe void CreateNativeContext()
    {
        // The 20-byte state block is zeroed as five 4-byte words. A null allocation yields a null
        // state instead of an exception.
        NativeState* stateBlock = (NativeState*) NativeModule.Allocate(20);
        bool stateDone = false;
        NativeState* state;
        try
        {
            if (stateBlock != null)
            {
                *(int*) stateBlock = 0;
                *(int*) ((byte*) stateBlock + 4) = 0;
                *(int*) ((byte*) stateBlock + 8) = 0;
                *(int*) ((byte*) stateBlock + 12) = 0;
                *(int*) ((byte*) stateBlock + 16) = 0;
                state = stateBlock;
            }
            else
            {
                state = null;
            }
            stateDone = true;
        }
        finally
        {
            // stateDone becomes true only at the end of the try, so the block is freed only when
            // an exception left it half-set.
            if (!stateDone)
            {
                NativeModule.Free(stateBlock);
            }
        }
        // The state is stored before the context is built, so if context construction throws,
        // ReleaseNative can still free it.
        this.state = state;
        // A 40-byte object block is constructed in place. If ConstructContext throws, the finally
        // passes the block and DeleteObject to CleanupConstruction.
        NativeContext* contextBlock = (NativeContext*) NativeModule.AllocateObject(40);
        NativeContext* context;
        bool contextDone = false;
        try
        {
            if (contextBlock != null)
            {
                context = NativeModule.ConstructContext(contextBlock, 0, 0);
            }
            else
            {
                context = null;
            }
            contextDone = true;
        }
        finally
        {
            if (!contextDone)
            {
                NativeModule.CleanupConstruction(&NativeModule.DeleteObject, contextBlock);
            }
        }
        this.context = context;
    }

    public unsafe NativeContext* GetNativeContext()
    {
        return this.context;
    }

    private void ApplyGlobals()
    {
        // Globals are defined in the dictionary's enumeration order.
        foreach (KeyValuePair<string, object> global in this.globals)
        {
            this.DefineGlobal(global.Key, global.Value);
        }
    }

    /// <summary>
    /// Creates the native context and defines every stored global in it.
    /// </summary>
    public virtual void Initialize()
    {
        this.CreateNativeContext();
        this.ApplyGlobals();
    }

    public virtual object GetTarget(WeakReference reference)
    {
        return reference.Target;
    }

    private unsafe void DefineGlobal(string name, object value)
    {
        // The value reaches the native side as text: true becomes "true", and null becomes
        // "undefined".
        NativeModule.DefineGlobal(this.context, name, ToScriptString(value));
    }

    /// <summary>
    /// Frees the native state and context; the pointers are cleared, so a second call frees nothing.
    /// </summary>
    private unsafe void ReleaseNative()
    {
        NativeState* state = this.state;
        if (state != null)
        {
            // The state came from Allocate and goes back through Free. The context came from
            // AllocateObject, so it is destroyed first and then passed to DeleteObject.
            NativeModule.Free(state);
            this.state = null;
        }
        NativeContext* context = this.context;
        if (context != null)
        {
            NativeModule.Destroy(context);
            NativeModule.DeleteObject(context);
            this.context = null;
        }
    }

    protected virtual void DisposeCore([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.ReleaseNative();
        }
        else
        {
            this.WarnFinalizer();
        }
    }

    public void Dispose()
    {
        this.DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsHostObject(object obj)
    {
        // This is true for any object of the nested ISessionState.IRatioProvider type, and false
        // for null.
        return obj is ISessionState.IRatioProvider;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsDateObject(object obj)
    {
        return obj is DateObject;
    }

    /// <summary>
    /// Maps a name to a value. SetOption fills it and ApplyGlobals reads it.
    /// </summary>
    private Dictionary<string, object> globals;

    /// <summary>
    /// Maps a host object to a positive count; an entry is removed instead of reaching zero.
    /// </summary>
    private readonly Dictionary<object, uint> references;

    private string pendingScript;

    private string text;

    private int engineId;

    private unsafe NativeContext* context;

    private unsafe NativeState* state;

    private int bufferLength;

    private unsafe char* buffer;

    private unsafe NativeHost* host;
    
    /// <summary>
    /// null gives "undefined" and DBNull gives "null". Booleans give lower-case "true" or "false"
    /// instead of bool.ToString's "True" or "False". Anything else uses its own ToString, so a
    /// double such as 3.5 follows the current culture.
    /// </summary>
    public static string ToScriptString(object value)
    {
        string result;
        if (value == null)
        {
            result = "undefined";
        }
        else
        {
            TypeCode typeCode = Type.GetTypeCode(value.GetType());
            if (typeCode != TypeCode.DBNull)
            {
                if (typeCode != TypeCode.Boolean)
                {
                    return value.ToString();
                }
                result = (bool) value ? "true" : "false";
            }
            else
            {
                result = "null";
            }
        }
        return result;
    }
    
    private void WarnFinalizer()
    {
        // This only logs; nothing native is freed on this path.
        Log.Error("finalizer of DSEngine called, must use dispose()");
    }

    public unsafe ScriptEngine(string k, string ag, [MarshalAs(UnmanagedType.U1)] bool ai, string ak)
    {
        this.globals = new Dictionary<string, object>();
        // The default equality comparer counts references by object equality.
        this.references = new Dictionary<object, uint>();
        this.pendingScript = null;
        this.text = string.Empty;
        // Each instance takes its id from NativeModule.NextEngineId, and EngineId returns it.
        this.engineId = NativeModule.NextEngineId();
        // The native pointers stay null until Initialize, so a Dispose before Initialize frees
        // nothing.
        this.context = null;
        this.state = null;
        Log.Debug("Creating DSEngine instance");
    }
}
