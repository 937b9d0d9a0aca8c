/*
 * Two thin wrappers over native pointers. RenderableObject holds a native pointer set from outside
 * and deletes it on Dispose. RenderableObjectStack allocates and constructs a native stack,
 * forwards count, reset, membership and renderer registration to NativeModule, and deletes the
 * stack on Dispose. D3DRenderer.Render reads the stack through GetNativeStack.
 */
using System;
using InteractivePlayerLib;
using System.Net.Cache;
using System.Net.Sockets;
using iHDRuntime.util;

namespace iHDRuntime.toolkit {
public partial class RenderableObject : IDisposable {
	/// <summary>
	/// Public and assigned by callers; Dispose deletes whatever it points to and then clears it.
	/// </summary>
	unsafe public NativeRenderableHandle* nativeObject;

	private void dispose () {
		this.Dispose();
	}

	unsafe private void DisposeCore (bool fromDtor) {
		NativeModule.Delete (nativeObject);
		nativeObject = null;
	}

	public void Dispose () {
		this.DisposeCore (true);
		GC.SuppressFinalize (this);
	}
} /* public class RenderableObject */

public partial class RenderableObjectStack : IDisposable {
	unsafe private NativeStackHandle* this_;

	// RenderableObjectStack()
	// Simple constructor, allocates a stack and initializes it.
	unsafe public RenderableObjectStack () {
		// Fixed at 20 bytes. If the allocation yields null, this_ stays null and no exception is
		// raised.
		NativeStackHandle* block = (NativeStackHandle*) NativeModule.Allocate (20);
		try {
			this_ = (block != null) ? NativeModule.ConstructStack (block) : null;
		}
		catch {
			// The raw block is deleted before rethrowing, so a failed construction does not keep
			// it allocated.
			NativeModule.Delete (block);
			throw;
		}
	}

	private void dispose () {
		this.Dispose();
	}
	
	unsafe public uint GetCount () {
		return (NativeModule.GetStackCount (this_));
	}

	unsafe public void Reset () {
		NativeModule.ResetStack (this_);
		}

	unsafe public bool Contains (uint id) {
		return (NativeModule.StackContains (this_, id));
	}

	unsafe public NativeStackHandle* GetNativeStack () {
		return this_;
	}

	unsafe public bool ContainsRenderer (D3DRenderer renderer) {
		// Both this and AddRenderer pass the renderer's native pointer, so the renderer must not
		// be disposed yet, because disposal nulls that pointer.
		return (NativeModule.StackContainsRenderer (this_, renderer.GetNativeRenderer ()));
	}

	unsafe public void AddRenderer (D3DRenderer renderer) {
		NativeModule.StackAddRenderer (this_, renderer.GetNativeRenderer ());
	}

	unsafe protected virtual void DisposeCore (bool fromDtor) {
		NativeModule.Delete (this_);
		this_ = null;
	}

	public void Dispose () {
		this.DisposeCore (true);
		GC.SuppressFinalize (this);
	}
}

}
