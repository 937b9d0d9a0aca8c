// Stand-in for the player's interop library InteractivePlayerLib, which the player program ships
// and which is not part of this repository: only the types and members this runtime uses.
using System;

namespace InteractivePlayerLib
{
	public enum ErrorCodes
	{
		Success = 0,
		InvalidRequest,
		IOError,
		NotSupported
	}

	public enum SeekOrigin
	{
		Begin,
		Current,
		End
	}

	public interface IiHDStream
	{
		int CanRead { get; }
		int CanWrite { get; }
		long Length { get; }
		ErrorCodes Read(IntPtr buffer, int count, out int read);
		ErrorCodes Write(IntPtr buffer, int count);
		ErrorCodes Seek(SeekOrigin origin, long offset, out long position);
		ErrorCodes SetLength(long length);
		ErrorCodes Flush();
		ErrorCodes Close();
	}

	/// <summary>
	/// The player's I/O interface; ProtectedContent only holds it and hands it out.
	/// </summary>
	public interface IiHDIO
	{
	}
}
