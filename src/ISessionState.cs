using System;

public interface ISessionState
{
	void Reset();
	void Initialize();
	void SetOption(string name, object value);
	void SetText(string name, string text);
	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	bool IsReady();
	void RemoveOption(string name);
	void AddOption(string name, object value);
	object GetTarget(global::System.WeakReference reference);
	public interface ITextProvider
	{
		string Text { get; }
	}
	public interface IRatioProvider
	{
		double Ratio { get; }
	}
}
