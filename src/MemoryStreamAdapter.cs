using InteractivePlayerLib;
using System;
using System.IO;
using System.Runtime.CompilerServices;

/// <summary>
/// This is a read-only, forward-only view. Seek, Write and SetLength all return NotSupported, so
/// reads always begin where the constructor rewound to.
/// </summary>
public class MemoryStreamAdapter : InteractivePlayerLib.IiHDStream
{
	public MemoryStreamAdapter(System.IO.MemoryStream stream)
	{
		_Stream = stream;
		if (stream != null)
		{
			// Rewinding means a stream that has just been written is read from its first byte.
			stream.Seek(0L, System.IO.SeekOrigin.Begin);
		}
	}
	/// <summary>
	/// The interface uses ints as flags: 1 is true and 0 is false. After Close this returns 0.
	/// </summary>
	public virtual int CanRead
	{
		get
		{
			System.IO.Stream _Stream = this._Stream;
			if (_Stream == null)
			{
				return 0;
			}
			return _Stream.CanRead ? 1 : 0;
		}
	}
	public virtual int CanWrite
	{
		get
		{
			return 0;
		}
	}
	public virtual long Length
	{
		get
		{
			System.IO.Stream _Stream = this._Stream;
			if (_Stream == null)
			{
				return 0L;
			}
			return _Stream.Length;
		}
	}
	public virtual InteractivePlayerLib.ErrorCodes Read(System.IntPtr buffer, int count, out int read)
	{
		read = 0;
		if (this._Stream == null)
		{
			return InteractivePlayerLib.ErrorCodes.InvalidRequest;
		}
		try
		{
			// Data goes through a managed buffer, and only the bytes actually read are copied out.
			// A negative count throws here and is reported as IOError.
			byte[] array = new byte[count];
			read = this._Stream.Read(array, 0, count);
			System.Runtime.InteropServices.Marshal.Copy(array, 0, buffer, read);
		}
		catch (System.Exception)
		{
			return InteractivePlayerLib.ErrorCodes.IOError;
		}
		return InteractivePlayerLib.ErrorCodes.Success;
	}
	public virtual InteractivePlayerLib.ErrorCodes Write(System.IntPtr buffer, int count)
	{
		return InteractivePlayerLib.ErrorCodes.NotSupported;
	}
	public virtual InteractivePlayerLib.ErrorCodes Seek(InteractivePlayerLib.SeekOrigin origin, long offset, out long position)
	{
		position = 0L;
		return InteractivePlayerLib.ErrorCodes.NotSupported;
	}
	public virtual InteractivePlayerLib.ErrorCodes SetLength(long length)
	{
		return InteractivePlayerLib.ErrorCodes.NotSupported;
	}
	public virtual InteractivePlayerLib.ErrorCodes Flush()
	{
		return InteractivePlayerLib.ErrorCodes.Success;
	}
	/// <summary>
	/// Clearing the field makes later reads return InvalidRequest and lets Close be called again.
	/// </summary>
	public virtual InteractivePlayerLib.ErrorCodes Close()
	{
		System.IO.Stream _Stream = this._Stream;
		if (_Stream != null)
		{
			_Stream.Close();
			this._Stream = null;
		}
		return InteractivePlayerLib.ErrorCodes.Success;
	}
	private System.IO.Stream _Stream;
}
