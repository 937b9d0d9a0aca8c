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

    /// <summary>
    /// The first argument is ignored; non-empty text is appended, so repeated calls accumulate.
    /// </summary>
    public virtual void SetText(string k, string ag)
    {
        if (!string.IsNullOrEmpty(ag))
        {
            this.text = this.text + ag;
        }
    }

    public virtual void Reset()
    {
    }

    /// <summary>
    /// Names must be unique; a duplicate throws instead of overwriting the earlier value.
    /// </summary>
    public virtual void SetOption(string k, object ag)
    {
        if (this.globals.ContainsKey(k))
        {
            throw new Exception("JSEngine global environment variable named '" + k + "' was added twice");
        }
        this.globals.Add(k, ag);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsReady()
    {
        return true;
    }

    public virtual void RemoveOption(string k)
    {
        object[] ag = new object[0];
        Log.Debug("JS: " + k, ag);
    }

    public virtual void AddOption(string k, object ag)
    {
    }

    /// <summary>
    /// Counts how many times a host object was added; it stays in the map while the count is above
    /// zero.
    /// </summary>
    public void AddReference(object k)
    {
        uint ag;
        if (!this.references.TryGetValue(k, out ag))
        {
            this.references[k] = 1;
        }
        else
        {
            this.references[k] = ag + 1;
        }
    }

    /// <summary>
    /// Releasing an object that was never added is ignored; at count 1 the entry is removed rather
    /// than kept at zero.
    /// </summary>
    public void ReleaseReference(object k)
    {
        uint ag;
        if (this.references.TryGetValue(k, out ag))
        {
            if (ag == 1)
            {
                this.references.Remove(k);
            }
            else
            {
                this.references[k] = ag - 1;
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
        // Twenty bytes hold five int fields, all zeroed before use.
        NativeState* k = (NativeState*) NativeModule.Allocate(20);
        bool am = false;
        NativeState* ak;
        try
        {
            if (k != null)
            {
                *(int*) k = 0;
                *(int*) ((byte*) k + 4) = 0;
                *(int*) ((byte*) k + 8) = 0;
                *(int*) ((byte*) k + 12) = 0;
                *(int*) ((byte*) k + 16) = 0;
                ak = k;
            }
            else
            {
                ak = null;
            }
            am = true;
        }
        finally
        {
            // Frees the block only if zeroing threw, so a failure leaves no leak and state unset.
            if (!am)
            {
                NativeModule.Free((void*) k);
            }
        }
        this.state = ak;
        NativeContext* ag = (NativeContext*) NativeModule.AllocateObject(40);
        NativeContext* ai;
        bool ar = false;
        try
        {
            if (ag != null)
            {
                // If construction throws, the finally block runs the native cleanup on the raw
                // allocation.
                ai = NativeModule.ConstructContext(ag, 0, 0);
            }
            else
            {
                ai = null;
            }
            ar = true;
        }
        finally
        {
            if (!ar)
            {
                NativeModule.CleanupConstruction((delegate*<void*, void>) &NativeModule.DeleteObject, (void*) ag);
            }
        }
        this.context = ai;
    }

    public unsafe NativeContext* GetNativeContext()
    {
        return this.context;
    }

    private void ApplyGlobals()
    {
        KeyValuePair<string, object> k;
        Dictionary<string, object>.Enumerator ag = this.globals.GetEnumerator();
        if (ag.MoveNext())
        {
            do
            {
                k = ag.Current;
                // Every stored global is defined in dictionary enumeration order, which is not
                // guaranteed to match insertion order.
                this.DefineGlobal(k.Key, k.Value);
            }
            while (ag.MoveNext());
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

    public virtual object GetTarget(WeakReference k)
    {
        return k.Target;
    }

    private unsafe void DefineGlobal(string k, object ag)
    {
        NativeModule.DefineGlobal(this.context, k, ToScriptString(ag));
    }

    /// <summary>
    /// Frees the native state and context; the pointers are cleared, so a second call frees nothing.
    /// </summary>
    private unsafe void ReleaseNative()
    {
        NativeState* k = this.state;
        if (k != null)
        {
            NativeModule.Free((void*) k);
            this.state = null;
        }
        NativeContext* ag = this.context;
        if (ag != null)
        {
            NativeModule.Destroy(ag);
            NativeModule.DeleteObject((void*) ag);
            this.context = null;
        }
    }

    protected virtual void DisposeCore([MarshalAs(UnmanagedType.U1)] bool k)
    {
        if (k)
        {
            this.ReleaseNative();
        }
        else
        {
            // Without Dispose, native resources are not released here; only a warning is logged.
            this.WarnFinalizer();
        }
    }

    public void Dispose()
    {
        this.DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsHostObject(object k)
    {
        bool ag;
        if (k as ISessionState.IRatioProvider == null)
        {
            ag = false;
        }
        else
        {
            ag = true;
        }
        return ag;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public static bool IsDateObject(object k)
    {
        bool ag;
        if (k as DateObject == null)
        {
            ag = false;
        }
        else
        {
            ag = true;
        }
        return ag;
    }

    private Dictionary<string, object> globals;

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
    /// Null maps to undefined, DBNull to null, booleans to lowercase literals; everything else uses
    /// ToString, so strings come out unquoted.
    /// </summary>
    public static string ToScriptString(object k)
    {
        string ag;
        if (k == null)
        {
            ag = "undefined";
        }
        else
        {
            TypeCode ai = Type.GetTypeCode(k.GetType());
            if (ai != TypeCode.DBNull)
            {
                if (ai != TypeCode.Boolean)
                {
                    return k.ToString();
                }
                bool ak = (bool) k;
                string am;
                if (ak)
                {
                    am = "true";
                }
                else
                {
                    am = "false";
                }
                ag = am;
            }
            else
            {
                ag = "null";
            }
        }
        return ag;
    }
    
    private void WarnFinalizer()
    {
        object[] k = new object[0];
        Log.Error("finalizer of DSEngine called, must use dispose()", k);
    }

    public unsafe ScriptEngine(string k, string ag, [MarshalAs(UnmanagedType.U1)] bool ai, string ak)
    {
        this.globals = new Dictionary<string, object>();
        // Copying an empty dictionary gives the default equality comparer, so references are
        // counted by object equality.
        this.references = new Dictionary<object, uint>(new Dictionary<object, uint>());
        this.pendingScript = null;
        this.text = string.Empty;
        // Native pointers start null; CreateNativeContext sets them later.
        this.engineId = NativeModule.NextEngineId();
        this.context = (NativeContext*) 0;
        this.state = (NativeState*) 0;
        object[] am = new object[0];
        Log.Debug("Creating DSEngine instance", am);
    }
}
