/*
 * Stores a moment as UTC. ECMADateValue gives milliseconds from the Unix epoch, for example
 * 1970-01-01 00:00:01 UTC gives 1000. The DateTime property converts back to local time, and
 * Equals compares the stored UTC values. Dispose releases nothing.
 */
using System;
using iHDRuntime.util;

namespace iHDRuntime.toolkit.dscript {
public class DateObject : IDisposable {
	private DateTime value;

	public DateObject (DateTime newDate)
	{
		// ToUniversalTime treats an Unspecified kind as local time and leaves a Utc value
		// unchanged.
		DateTime tmp = newDate.ToUniversalTime ();
		value = tmp;
	}
		
	private void destroy () {}
	private void dispose () {}
					   
	/// <summary>
	/// The ECMAScript date value: milliseconds since 1970-01-01 UTC.
	/// </summary>
	public double ECMADateValue {
		get {
			return (value - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}
	}
					   
	public DateTime DateTime {
		get {
			return value.ToLocalTime();
		}
	}

	public override bool Equals (object cmp)
	{
		DateObject dt_cmp = cmp as DateObject;
		if (null == dt_cmp)
			return false;
		// DateTime.Equals compares ticks only; both sides are already UTC.
		return value.Equals (dt_cmp.value);
	}
					   
	protected virtual void DisposeCore(bool fromDtor) {
	}
	
	public void Dispose() {
		this.DisposeCore(true);
		GC.SuppressFinalize(this);
	}
}
}
