using System;
using iHDRuntime.util;

namespace iHDRuntime.toolkit.dscript {
public class DateObject : IDisposable {
	private DateTime value;

	/// <summary>
	/// A value with Unspecified kind is treated as local time when converted. A value already in
	/// UTC is unchanged.
	/// </summary>
	public DateObject (DateTime newDate)
	{
		DateTime tmp = newDate.ToUniversalTime ();
		value = tmp;
	}
		
	private void destroy () {}
	private void dispose () {}
					   
	/// <summary>
	/// This returns an OLE Automation date, counted in days, computed from the UTC value.
	/// </summary>
	public double ECMADateValue {
		get {
			return value.ToOADate();
		}
	}
					   
	public DateTime DateTime {
		get {
			return value.ToLocalTime();
		}
	}

	/// <summary>
	/// Both values are stored in UTC. DateTime.Equals compares ticks only and ignores Kind.
	/// </summary>
	public override bool Equals (object cmp)
	{
		DateObject dt_cmp = cmp as DateObject;
		if (null == dt_cmp)
			return false;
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
