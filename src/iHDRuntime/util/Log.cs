/*
 * Writes log lines to debug output. ContextLog adds its context string and forwards to Log.log.
 * log formats the text with String.Format when arguments are given, splits it at newlines and
 * sends each piece to logLine, timestamping only the first. Timestamps are the time elapsed since
 * the class was initialized, followed by a three-character marker for the frame and update flags
 * set since the previous line; every line clears those flags under lock_. Notice, Debug, Trace and
 * Status are Conditional("DEBUG"), so their calls vanish from other builds, while Error and
 * Warning always log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace iHDRuntime.util {
public class ContextLog {
	private string context_;
	
	public ContextLog (string context) {
		context_ = context;
	}

	public string context {
		get { return context_; }
	}

	public void Error (string text, params object[] data) {
		Log.log (Severity.Error, context_ + ": " + text, data);
	}
	public void ErrorDetailed (string textE, string textD, params object[] data) {
		// textD and data are dropped. With an empty array the text skips String.Format, so braces
		// print literally.
		Log.log (Severity.Error, context_ + ": " + textE, new object[0]);
	}

	public void Warning (string text, params object[] data) {
		Log.log (Severity.Warning, context_ + ": " + text, data);
	}
	public void WarningDetailed (string textW, string textD, params object[] data) {
		Log.log (Severity.Warning, context_ + ": " + textW, new object[0]);
	}

	[Conditional("DEBUG")]
	public void Notice (string text, params object[] data) {
		// Goes through the private log below so the context prefix is added.
		log (Severity.Notice, text, data);
	}
	
	[Conditional("DEBUG")]
	public void Debug (string text, params object[] data) {
		log (Severity.Debug, text, data);
	}

	[Conditional("DEBUG")]
	public void Trace (string text, params object[] data) {
		log (Severity.Trace, text, data);
	}

	[Conditional("DEBUG")]
	public void Status (string text, params object[] data) {
		log (Severity.SysTrace, text, data);
	}

	private void log (Severity severity, string text, params object[] data) {
		Log.log (severity, context_ + ": " +text, data);
	}
}
    
public class Log {
	private static readonly string[] SeverityPrefixes;

	private static readonly DateTime initTime;
	private static string lastHour;
	
	static Log () {
		// logLine indexes this array with (int)severity, so the order must follow the Severity
		// values; a value outside 0 to 5 would throw.
		SeverityPrefixes = new string[] { "E ", "W ", "N ", "D ", "T ", "S " };

		initTime = DateTime.Now;
		lastHour = "";

		lock_ = new object ();
		textPrefix_ = "";

		nav_updateFlag = false;
		iHD_updateFlag = false;
		iHD_updateCycle = false;
	}

	private static readonly object lock_;
	private static string textPrefix_;

	private static bool nav_updateFlag;
	private static bool iHD_updateFlag;
	private static bool iHD_updateCycle;

	private Log () {
	}

	public static void Error (string text, params object[] data) {
		log (Severity.Error, text, data);
	}

	public static void ErrorDetailed (string textE, string textD,
	  params object[] data) {
		log (Severity.Error, textE, new object[0]);
	}
	
	public static void Warning (string text, params object[] data) {
		log (Severity.Warning, text, data);
	}

	public static void WarningDetailed (string textW, string textD,
	  params object[] data) {
		log (Severity.Warning, textW, new object[0]);
	}
	
	[Conditional("DEBUG")]
	public static void Notice (string text, params object[] data) {
		log (Severity.Notice, text, data);
	}
	
	[Conditional("DEBUG")]
	public static void Debug (string text, params object[] data) {
		log (Severity.Debug, text, data);
	}

	[Conditional("DEBUG")]
	public static void Trace (string text, params object[] data) {
		log (Severity.Trace, text, data);
	}

	[Conditional("DEBUG")]
	public static void Status (string text, params object[] data) {
		log (Severity.SysTrace, text, data);
	}

	internal static void log (Severity severity, string text,
	 object[] data) {
		// A null text is logged as the word "null" at Error severity.
		if (text == null) {
			text = "null";
			severity = Severity.Error;
		}

		// An explicit null array forces Error severity. A format failure is swallowed and the text
		// is logged unformatted.
		if (data != null) {
			if (data.Length > 0) {
				try {
					text = String.Format (text, data);
				}
				catch (Exception) {};
			}
		}
		else
			severity = Severity.Error;
		
		// Splitting on '\n' leaves any '\r' at the end of each piece.
		string[] lines = text.Split ('\n');
		uint lineNum = 0;
		foreach (string line in lines) {
			logLine (severity, line, lineNum++ == 0);
		}
	}

	private static void logLine (Severity severity, string text,
	  bool timeStamp) {
		string timeStampStr = null;
		// TimeSpan text is "[d.]hh:mm:ss[.fffffff]". For 01:02:03.4567890 the hours are "01" and
		// the rest is "02:03.4567890". After a day the hours part reads like "1.02".
		TimeSpan diff = DateTime.Now - initTime;
		string timeStampWhole = diff.ToString ();
		int colonPos = timeStampWhole.IndexOf (':');
		string timeStampHrs = timeStampWhole.Substring (0, colonPos);
		string timeStampRest = timeStampWhole.Remove (0, colonPos + 1);
		// lastHour is read and written outside the lock.
		if (timeStampHrs != lastHour) {
			System.Diagnostics.Debug.WriteLine ("iHD: hour is now: " + timeStampHrs);
			lastHour = timeStampHrs;
			}
		
		// A whole-second span has no fraction, so one is padded in; this keeps the cut below at
		// three fraction digits, giving "02:03.000".
		if (timeStampRest.IndexOf ('.') < 0) {
			timeStampRest = timeStampRest + ".0000000";
			}
		
		// Drops the last four digits, so "02:03.4567890" becomes "02:03.456".
		timeStampRest = timeStampRest.Remove (timeStampRest.Length - 4);
		
		Monitor.Enter (lock_);
		try {
			timeStampStr = SeverityPrefixes[(int)severity] + timeStampRest
			 + getDelimiter() + textPrefix_ + " ";
			// Continuation lines also clear the flags, even though their marker is blanked below,
			// so a marker shows only on the first line logged after it was set.
			iHD_updateFlag = false;
			nav_updateFlag = false;
			iHD_updateCycle = false;
		}
		finally {
			Monitor.Exit (lock_);
		}
		if (!timeStamp)
			timeStampStr = new String ('\x20', timeStampStr.Length - 2) + "| ";
	   	System.Diagnostics.Debug.WriteLine ("iHD: " + timeStampStr + text);
	}

	public static void set_iHD_Frames (long pFrame, long tFrame) {
		// The frame numbers are ignored; only the flag is set.
		lock (lock_)
			iHD_updateCycle = true;
	}

	public static void set_NAV_Frames (long pFrame, long tFrame) {
		lock (lock_)
			nav_updateFlag = true;
	}

	public static void set_iHD_Update () {
		lock (lock_)
			iHD_updateFlag = true;
	}

	/// <summary>
	/// Called by logLine while it holds lock_. With nav and iHD update set it returns "* +".
	/// </summary>
	private static string getDelimiter () {
		string delim = "";
		delim += (nav_updateFlag ? "*" : " ");
		delim += (iHD_updateCycle ? "^" : " ");
		delim += (iHD_updateFlag ? "+" : " ");
		return delim;
	}
}

}
