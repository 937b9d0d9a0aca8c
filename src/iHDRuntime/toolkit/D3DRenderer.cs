using System;
using System.IO.Compression;
using InteractivePlayerLib;
using System.Net.Sockets;
using iHDRuntime.util;
using System.Runtime.CompilerServices;
using System.Xml.Schema;

namespace iHDRuntime.toolkit {
public partial class D3DRenderer : IDisposable {
	/// <summary>
	/// Stacks receive this pointer through GetNativeRenderer and use it directly.
	/// </summary>
	unsafe private NativeRendererHandle* this_;
	ProtectedContent parent;
	private CursorController cursorController;
	private uint aw;
	private uint ah;

	/// <summary>
	/// This goes through the public Dispose, so finalization is suppressed as well.
	/// </summary>
	private void orphan_this () {
		this.Dispose ();
	}

	public uint ApertureWidth {
		get { return aw; }
	}

	public uint ApertureHeight {
		get { return ah; }
	}

	public CursorController GetCursor () {
		return cursorController;
	}

	public unsafe void Render (RenderableObjectStack stk) {
		NativeModule.RenderStack (this_, stk.GetNativeStack ());
	}

	unsafe public NativeRendererHandle* GetNativeRenderer () {
		return this_;
	}

	/// <summary>
	/// This is static, so it is shared by every renderer.
	/// </summary>
	public static uint InstanceCount = 0;

	public delegate float FloatTransform (float time);

	public void Dispose () {
		this.DisposeCore(true);
		GC.SuppressFinalize(this);
	}
}
}
