/*
 * Couples a D3DRenderer with two natively allocated blocks, a device and a level control, all
 * created in the constructor. Scene, processing, offset, option and dimension calls pass the
 * device pointer to NativeModule, ApplyLevel goes through the level control, and image and texture
 * work is forwarded to the renderer. Dispose releases all three and suppresses finalization, so it
 * must be the last call made on a session.
 */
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
    public RenderSession(ProtectedContent content, uint width, uint height)
    {
        this.width = width;
        this.height = height;
        // Both blocks are sized with sizeof of their struct types, and this session owns them
        // until ReleaseResources frees them.
        this.device = (NativeDevice*) NativeModule.Allocate(sizeof(NativeDevice));
        this.levelControl = (NativeLevelControl*) NativeModule.Allocate(sizeof(NativeLevelControl));
        this.renderer = new D3DRenderer(content, width, height);
    }

    // Methods

    private void ReleaseResources()
    {
        // Level control is destroyed and freed before the device; the pointers are cleared, so a
        // second call frees nothing.
        NativeLevelControl* levelControl = this.levelControl;
        if (levelControl != null)
        {
            NativeModule.Destroy(levelControl);
            NativeModule.Free(levelControl);
            this.levelControl = null;
        }
        NativeDevice* device = this.device;
        if (device != null)
        {
            NativeModule.Destroy(device);
            NativeModule.Free(device);
            this.device = null;
        }
        // The renderer is handled last, after both native blocks, and the field is set to null
        // even when it was already null.
        if (this.renderer != null)
        {
            this.renderer.Dispose();
        }
        this.renderer = null;
    }

    private void DisposeFromFinalizer()
    {
        // This routes through Dispose, so DisposeCore(false) ends in DisposeCore(true), which runs
        // a full ReleaseResources followed by SuppressFinalize.
        this.Dispose();
    }

    public void ApplyLevel(int level)
    {
        NativeModule.ApplyLevel(this.levelControl, level);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool TryProcess(void* frame, int* processed)
    {
        // The untyped frame is reinterpreted as a NativeFrame and passed along with the device;
        // both the boolean and whatever is written through processed come from NativeModule.
        return NativeModule.TryProcess(this.device, (NativeFrame*) frame, processed);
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

    /// <summary>
    /// Width and Height return the constructor values; SetDimensions only reaches the native device
    /// and leaves them unchanged.
    /// </summary>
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

    /// <summary>
    /// The raw pointers are exposed without handing over ownership: ReleaseResources frees them,
    /// and afterwards they read null.
    /// </summary>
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

    public Image LoadImage(string uri)
    {
        // Once Dispose has run, the renderer field is null, so this and the other
        // renderer-forwarding calls throw NullReferenceException.
        return this.renderer.LoadImage(uri);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool SaveBitmap(Bitmap bitmap, string path)
    {
        return this.renderer.SaveBitmap(bitmap, path);
    }

    public void UnloadTexture(string uri)
    {
        this.renderer.UnloadTexture(uri);
    }

    public void LoadTexture(string uri)
    {
        this.renderer.LoadTexture(uri);
    }

    public Nullable<Dimensions> QueryMetrics(string uri)
    {
        return this.renderer.QueryMetrics(uri);
    }

    public void SetOption([MarshalAs(UnmanagedType.U1)] bool g)
    {
        NativeModule.SetOption(this.device, g);
    }

    public void SetDimensions(int width, int height)
    {
        NativeModule.SetDimensions(this.device, width, height);
    }

    /// <summary>
    /// Both branches release the same resources; the false branch only takes the longer path
    /// through Dispose.
    /// </summary>
    protected virtual void DisposeCore([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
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
