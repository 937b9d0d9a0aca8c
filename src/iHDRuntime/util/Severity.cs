using InteractivePlayerLib;
using System.Runtime.CompilerServices;

namespace iHDRuntime.util
{
	internal enum Severity
	{
		SysTrace = 5,
		Notice = 2,
		Warning = 1,
		Trace = 4,
		Debug = 3,
		Error = 0
	}
}
