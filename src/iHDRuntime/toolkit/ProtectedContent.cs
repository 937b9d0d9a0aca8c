/*
 * Reads content through a native content object. OpenStream asks the native layer for a stream and
 * wraps it in a CiHDIOStream, throwing a ContentException when no stream comes back; all three
 * Get*Stream methods reach it. LoadXmlFile and ReadText open a stream, consume it and dispose it.
 * LoadXml parses with external resolution turned off and then drops the XML declaration node. The
 * static helpers split, join and normalize URI strings. Dispose passes true to DisposeCore, which
 * disposes the ContentHandle and frees the native object.
 */
using System;
using System.Net.Cache;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.IO;
using System.Diagnostics;
using System.Xml;
using InteractivePlayerLib;
using iHDRuntime.util;

namespace iHDRuntime.toolkit {
public partial class ProtectedContent : IDisposable {
	/// <summary>
	/// Stored and exposed through ManagedIOAPI only; stream opening here goes through the native
	/// object instead.
	/// </summary>
	private IiHDIO managed_IO_api_;
	private ContentHandle handle_;
	unsafe private NativeObject* minstance;
	private object hlock;

	unsafe public ProtectedContent (IiHDIO io) {
		managed_IO_api_ = io;
		handle_ = new ContentHandle (this);
		hlock = new object ();
		minstance = (NativeObject*) NativeModule.Allocate (sizeof (NativeObject));
	}

	/// <summary>
	/// Opens url through the native content layer; the returned stream owns the native stream.
	/// </summary>
	private unsafe Stream OpenStream (string url) {
		NativeStream* stream;
		// Failure is judged by the returned stream pointer, not by rc; rc only supplies the
		// exception's code. A null stream with rc 0 trips the assert in CreateError in debug
		// builds.
		NativeErrorCode rc = NativeModule.OpenStream (minstance, url, &stream);
		if (stream == null)
			throw CreateError (rc, "cannot open " + url);
		return new CiHDIOStream (stream, true);
	}
	
	/// <summary>
	/// Unlike finalize_handle, this also disposes the ContentHandle. Clearing each field after
	/// release makes a repeated call a no-op.
	/// </summary>
	private unsafe void handle_dispose () {
		ContentHandle h;
		NativeObject* mm;

		h = handle_;
		if (h != null) {
			h.Dispose ();
			handle_ = null;
		}

		mm = minstance;
		if (mm != null) {
			NativeObject.Free (mm);
			NativeModule.Delete (mm);
			minstance = null;
		}
	}

	private unsafe void finalize_handle () {
		NativeObject* mblock;
		mblock = minstance;
		if (mblock != null) {
			NativeObject.Free (mblock);
			NativeModule.Delete (mblock);
			minstance = null;
		}
	}

	public IiHDIO ManagedIOAPI {
		get {
			return managed_IO_api_;
		}
	}

	public ContentHandle Handle {
		get {
			return handle_;
		}
	}

	public void LoadXml (Stream stream,
	  string url, XmlDocument dom, bool preserveWhiteSpace) {
		XmlNode xnode;
		XmlTextReader xtr = new XmlTextReader (
		 GetParentUri (url), stream, dom.NameTable);
		try {
			// With no resolver, external DTDs and entities are not fetched.
			xtr.XmlResolver = null;
			dom.PreserveWhitespace = preserveWhiteSpace;
			dom.Load (xtr);
		}
		finally {
			xtr.Dispose ();
		}
		
		// Only the first declaration among the top-level children is removed; all other nodes
		// stay.
		xnode = dom.FirstChild;
		if (xnode != null)
			do {
				if (xnode.NodeType == XmlNodeType.XmlDeclaration) {
					dom.RemoveChild (xnode);
					break;
				}
				xnode = xnode.NextSibling;
			} while (xnode != null);
	}

	public void LoadXmlFile (String url, XmlDocument dom,
	  bool preserveWhiteSpace) {
		Stream stream = OpenStream (url);

		try {
			LoadXml (stream, url, dom, preserveWhiteSpace);
		}
		finally {
			if (stream != null)
				stream.Dispose ();
		}
	}

	public string ReadText (String url) {
		string ret = null;
		Stream stream = OpenStream (url);
		try {
			// The outer finally still disposes the stream when the StreamReader constructor or the
			// read throws.
			StreamReader sr = new StreamReader(stream);
			try {
				ret = sr.ReadToEnd();
				sr.Close();
			}
			finally {
				sr.Dispose ();
			}
		}
		finally {
			if (stream != null)
				stream.Dispose ();
		}
		return ret;
	}

	public Stream GetStream (string url) {
		return OpenStream (url);
	}

	public Stream GetContentStream (String url) {
		return OpenStream (url);
	}

	public Stream GetFileStream (String url) {
		return OpenStream (url);
	}

	public static string GetParentUri (string url) {
		Uri uri = new Uri (url, UriKind.RelativeOrAbsolute);
		if (!uri.IsAbsoluteUri) {
			return Path.GetDirectoryName (url);
		}
		// A port of -1 makes UriBuilder omit the port when it is the scheme's default.
		UriBuilder burl = new UriBuilder (uri.Scheme, uri.Host, uri.IsDefaultPort ? -1 : uri.Port);
		// This early return also keeps the loop below from indexing Segments[0] on an empty array.
		if (uri.Segments.Length == 0)
			return burl.ToString ();
		string path = "";
		for (int i = 0; i != uri.Segments.Length - 1; i++) {
			path = CombineUri (path, uri.Segments [i]);
		}
		burl.Path = path;
		string ret = burl.ToString ();
		return (ret);
	}

	public static string GetUriFileName (string url) {
		Uri uri = new Uri (url, UriKind.RelativeOrAbsolute);
		if (!uri.IsAbsoluteUri) {
			return Path.GetFileName (url);
		}
		if (uri.Segments.Length == 0)
			return "";
		return uri.Segments [uri.Segments.Length - 1];
	}

	/* collapse url/uri path template */
	public static string CombineUri (string head, string tail) {
		// ("/a", "b") gives "/a/b", and ("/a/", "b") gives "/a/b". If either side is empty, the
		// two are simply concatenated. A leading slash on tail is not collapsed: ("/a", "/b")
		// gives "/a//b".
		if (head.Length == 0 || tail.Length == 0)
			return head + tail;
		if (head[head.Length - 1] == '/')
			return head + tail;
		return head + "/" + tail;
	}

	public static string NormalizeUri (string url) {
		Uri uri = new Uri (url, UriKind.RelativeOrAbsolute);
		// The whole string is lowercased, path included, so URIs differing only in case map to one
		// key.
		return uri.ToString().ToLowerInvariant();
	}
	
	/// <summary>
	/// Holds a fixed Code of 10001 and a back-reference to its container; its Dispose releases
	/// nothing.
	/// </summary>
	public class ContentHandle : IDisposable {
		public uint Code;
		private ProtectedContent container_;

		public ContentHandle (ProtectedContent container) {
			Code = 10001u;
			container_ = container;
		}

		private void destroy () { }
		private void dispose () { }
		
		protected virtual void DisposeCore (bool fromDtor) {
		}

		public void Dispose () {
			this.DisposeCore (true);
			GC.SuppressFinalize (this);
		}
	}
	
	public partial class ContentException : System.Exception {
		public ErrorCodes ErrorCode;

		public ContentException (ErrorCodes code, string message) : base (message) {
			ErrorCode = code;
		}
	}

	public static ContentException CreateError (NativeErrorCode c,
	 String message) {
		// The assert runs only in debug builds; the cast keeps the numeric value of the native
		// code.
		Debug.Assert (c != 0, "error code not set");
		return new ContentException ((ErrorCodes)c, message);
	}

	public static ContentException
	 CreateError (ErrorCodes c,
	 String message) {
		Debug.Assert (c != 0, "error code not set");
		return new ContentException (c, message);
	}

	/// <summary>
	/// true selects handle_dispose and false selects finalize_handle. Both free the native object;
	/// only true also disposes the handle, and Dispose always passes true.
	/// </summary>
	protected virtual void DisposeCore (bool fromDtor) {
		if (fromDtor)
			handle_dispose ();
		else
			finalize_handle ();
	}

	public void Dispose () {
		this.DisposeCore (true);
		GC.SuppressFinalize (this);
	}
}
}
