/*
 * Wraps a natively allocated cursor block and exposes its position, region, hot spot, image URI
 * and visibility. The setters and CursorX/CursorY go through NativeModule calls. The region,
 * hot-spot, URI and visibility getters read fixed byte offsets straight out of the block, so they
 * depend on the native layout staying put. Dispose frees the block and nulls the pointer, so the
 * instance must not be used after disposal.
 */
using System;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Security.Cryptography;
using InteractivePlayerLib;
using iHDRuntime.util;

namespace iHDRuntime.toolkit {
public partial class CursorController : IDisposable {
	unsafe private NativeCursorHandle* this_;

	unsafe public CursorController () {
		// The block is only allocated, not passed to a native constructor; the native setters are
		// what fill it.
		this_ = (NativeCursorHandle*) NativeModule.Allocate (sizeof (NativeCursorHandle));
	}
	
	private void dispose() {
		this.Dispose ();
	}
	public unsafe void SetPosition(uint x, uint y) {
		NativeModule.SetCursorPosition (this_, x, y);
		return;
	}
	
	/// <summary>
	/// The native call takes height before width, so callers must keep that order rather than the
	/// usual width-then-height.
	/// </summary>
	public unsafe void SetRegion(uint x, uint y, uint height, uint
	 width) {
		NativeModule.SetCursorRegion (this_, x, y, height, width);
		return;
	}
	
	public unsafe uint CursorX {
		get {
			return NativeModule.GetCursorX (this_);
		}
	}

	public unsafe uint CursorY {

		get {
			return NativeModule.GetCursorY (this_);
		}
	}

	/// <summary>
	/// The region fields sit at byte offsets 124 (width), 128 (height), 132 (x) and 136 (y); each
	/// is read as a signed int and cast to uint.
	/// </summary>
	public unsafe uint regionWidth {
		get {
			return (uint)(*(int*)((byte*)this_ + 124));
		}
	}

	public unsafe uint regionHeight {
		get {
			return (uint)(*(int*)((byte*)this_ + 128));
		}
	}

	public unsafe uint regionX {
		get {
			return (uint)(*(int*)((byte*)this_ + 132));
		}
	}

	public unsafe uint regionY {
		get {
			return (uint)(*(int*)((byte*)this_ + 136));
		}
	}

	/// <summary>
	/// The hot spot sits just before the region, at offsets 116 and 120.
	/// </summary>
	public unsafe uint hotSpotX {
		get {
			return (uint)(*(int*)((byte*)this_ + 116));
		}
	}

	public unsafe uint hotSpotY {
		get {
			return (uint)(*(int*)((byte*)this_ + 120));
		}
	}

	/// <summary>
	/// Offset 140 holds a NativeText pointer; the visibility byte follows it at 140 plus the
	/// pointer size, so 144 in a 32-bit process and 148 in a 64-bit one.
	/// </summary>
	public unsafe string CursorURI {
		get {
			return NativeConvert.ReadString ((NativeText*)((byte*)this_ + 140));
		}
	}

	/// <summary>
	/// Reading checks the byte after the URI pointer at offset 140 directly. Writing always goes
	/// through the native setter.
	/// </summary>
	public unsafe bool visible {
		get {
			return *((byte*)this_ + 140 + IntPtr.Size) != 0;
		}
		set {
			NativeModule.SetCursorVisible (this_, value);
		}
	}

	unsafe protected virtual void DisposeCore (bool fromDtor) {
		NativeModule.Free (this_);
		this_ = null;
	}

	public void Dispose () {
		this.DisposeCore (true);

		GC.SuppressFinalize (this);
	}
}
}
