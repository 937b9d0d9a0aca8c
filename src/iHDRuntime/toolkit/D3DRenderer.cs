/*
 * Owns a native renderer, a CursorController and a table of texture sizes for one
 * ProtectedContent. Images are read through the content's streams. LoadTexture decodes an image
 * only to record its width and height under the normalized URI. QueryMetrics answers from that
 * table and returns null for a URI that was never loaded or has been unloaded. Render hands a
 * stack's native pointer to the native renderer. Dispose releases the cursor first, then frees the
 * native renderer and empties the table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using InteractivePlayerLib;
using System.Net.Sockets;
using iHDRuntime.util;
using System.Runtime.CompilerServices;
using System.Xml.Schema;

namespace iHDRuntime.toolkit {
public partial class D3DRenderer : IDisposable {
	unsafe private NativeRendererHandle* this_;
	ProtectedContent parent;
	private CursorController cursorController;
	private uint apertureWidth;
	private uint apertureHeight;
	/// <summary>
	/// Keyed by ProtectedContent.NormalizeUri, so "Img/A.png" and "img/a.png" share one entry.
	/// </summary>
	private Dictionary<string, D3DImageInfo> textures;

	unsafe public D3DRenderer (ProtectedContent content, uint width, uint height) {
		parent = content;
		apertureWidth = width;
		apertureHeight = height;
		textures = new Dictionary<string, D3DImageInfo> ();
		// The stored pointer is whatever ConstructRenderer returns for the freshly allocated
		// block, and Dispose frees that pointer.
		this_ = NativeModule.ConstructRenderer ((NativeRendererHandle*) NativeModule.Allocate (sizeof (NativeRendererHandle)));
		cursorController = new CursorController ();
		// Counts constructed renderers; Dispose does not decrement it, and the increment is not
		// locked.
		InstanceCount++;
	}

	private void orphan_this () {
		this.Dispose ();
	}

	public uint ApertureWidth {
		get { return apertureWidth; }
	}

	public uint ApertureHeight {
		get { return apertureHeight; }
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

	public static uint InstanceCount = 0;

	public delegate float FloatTransform (float time);

	/// <summary>
	/// The image is copied out of the content stream, which is closed before this returns.
	/// </summary>
	public Image LoadImage (string uri) {
		using (Stream stream = parent.GetStream (uri))
		using (Image image = Image.FromStream (stream))
			return new Bitmap (image);
	}

	public bool SaveBitmap (Bitmap bitmap, string path) {
		try {
			// Always writes PNG, whatever extension the path has.
			bitmap.Save (path, ImageFormat.Png);
			return true;
		}
		catch (Exception e) {
			Log.Error ("cannot save bitmap to " + path + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Textures are keyed by their normalized URI; loading one again replaces its metrics.
	/// </summary>
	public void LoadTexture (string uri) {
		D3DImageInfo info = new D3DImageInfo ();
		// The whole image is decoded just to read its size. A stream that cannot be opened throws
		// out of here, and no entry is stored.
		using (Image image = LoadImage (uri)) {
			info.m_ActualWidth = (uint) image.Width;
			info.m_ActualHeight = (uint) image.Height;
		}
		textures[ProtectedContent.NormalizeUri (uri)] = info;
	}

	public void UnloadTexture (string uri) {
		// Removing a URI that was never loaded does nothing.
		textures.Remove (ProtectedContent.NormalizeUri (uri));
	}

	public Nullable<Dimensions> QueryMetrics (string uri) {
		D3DImageInfo info;
		if (!textures.TryGetValue (ProtectedContent.NormalizeUri (uri), out info))
			return null;
		Dimensions size;
		size.Width = info.m_ActualWidth;
		size.Height = info.m_ActualHeight;
		return size;
	}

	unsafe protected virtual void DisposeCore (bool fromDtor) {
		// The null check makes a second Dispose skip the cursor instead of disposing it twice.
		if (cursorController != null) {
			cursorController.Dispose ();
			cursorController = null;
		}
		NativeModule.Free (this_);
		this_ = null;
		textures.Clear ();
	}

	public void Dispose () {
		this.DisposeCore(true);
		GC.SuppressFinalize(this);
	}
}
}
