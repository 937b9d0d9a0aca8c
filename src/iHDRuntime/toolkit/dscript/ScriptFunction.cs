/*
 * Holds a ScriptEngine reference and two native pointers. Dispose passes true to DisposeCore,
 * which only calls the empty private dispose, so this code frees no native memory.
 */
using System;
using System.Net.Sockets;
using iHDRuntime.util;

namespace iHDRuntime.toolkit.dscript {
public partial class ScriptFunction : IDisposable {
	private ScriptEngine parent;
	unsafe private NativeFunctionHandle* scriptFunction;
	unsafe private NativeContextHandle* execService;

	private void destroy () {}
	private void dispose () {}

	protected virtual void DisposeCore (bool fromDtor) {
		if (fromDtor)
			this.dispose();
	}

	public void Dispose () {
		this.DisposeCore(true);
		GC.SuppressFinalize(this);
	}
}
}
