using System;
using Microsoft.VisualC;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Diagnostics.CodeAnalysis;
using iHDRuntime.toolkit;

unsafe public class RenderSession : IDisposable
{
    public RenderSession(ProtectedContent g, uint k, uint ag)
    {
        this.width = k;
        this.height = ag;
        this.device = (NativeDevice*) NativeModule.Allocate(sizeof(NativeDevice));
        this.levelControl = (NativeLevelControl*) NativeModule.Allocate(sizeof(NativeLevelControl));
        this.renderer = new D3DRenderer(g, k, ag);
    }

    // Methods

    private void ReleaseResources()
    {
        NativeDevice* g;
        // Level control is destroyed and freed before the device; the pointers are cleared, so a
        // second call frees nothing.
        NativeLevelControl* num = this.levelControl;
        if (num != null)
        {
            NativeModule.Destroy(num);
            NativeModule.Free((void*) num);
            this.levelControl = null;
        }
        g = this.device;
        if (g != null)
        {
            NativeModule.Destroy(g);
            NativeModule.Free((void*) g);
            this.device = null;
        }
        IDisposable disposable = this.renderer;
        if (disposable != null)
        {
            disposable.Dispose();
        }
        // Clearing the renderer makes later texture and image calls throw NullReferenceException.
        this.renderer = null;
    }

    private void DisposeFromFinalizer()
    {
        // Finalizer path calls Dispose, which releases native memory and disposes the renderer
        // from the finalizer thread.
        this.Dispose();
    }

    public void ApplyLevel(int g)
    {
        NativeModule.ApplyLevel(this.levelControl, g);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool TryProcess(void* g, int* k)
    {
        // The buffer pointer is passed to native code as a frame; the caller keeps ownership of it
        // and of the out count.
        return NativeModule.TryProcess(this.device, (NativeFrame*) g, k);
    }

    public void BeginScene()
    {
        NativeModule.BeginScene(this.device);
    }

    public void EndScene()
    {
        NativeModule.EndScene(this.device);
    }

    public long ComputeOffset(long g)
    {
        return NativeModule.ComputeOffset(this.device, g);
    }

    public uint Width
    {
        get
        {
            return this.width;
        }
    }

    public uint Height
    {
        get
        {
            return this.height;
        }
    }

    public NativeDevice* Device
    {
        get
        {
            return this.device;
        }
    }

    public NativeLevelControl* LevelControl
    {
        get
        {
            return this.levelControl;
        }
    }

    public Image LoadImage(string g)
    {
        return this.renderer.LoadImage(g);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SaveBitmap(Bitmap g, string k)
    {
        return this.renderer.SaveBitmap(g, k);
    }

    public void UnloadTexture(string g)
    {
        this.renderer.UnloadTexture(g);
    }

    public void LoadTexture(string g)
    {
        this.renderer.LoadTexture(g);
    }

    public Nullable<Dimensions> QueryMetrics(string g)
    {
        return this.renderer.QueryMetrics(g);
    }

    public void SetOption([MarshalAs(UnmanagedType.U1)] bool g)
    {
        NativeModule.SetOption(this.device, g);
    }

    public void SetDimensions(int g, int k)
    {
        NativeModule.SetDimensions(this.device, g, k);
    }

    protected virtual void DisposeCore([MarshalAs(UnmanagedType.U1)] bool g)
    {
        if (g)
        {
            this.ReleaseResources();
        }
        else
        {
            this.DisposeFromFinalizer();
        }
    }

    public void Dispose()
    {
        this.DisposeCore(true);
        GC.SuppressFinalize(this);
    }

    // Fields

    private uint width;
    private uint height;
    private D3DRenderer renderer;
    private unsafe NativeDevice* device;
    private unsafe NativeLevelControl* levelControl;
}
