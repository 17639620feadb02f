// Stand-in for NGUI's EventDelegate: a list entry that calls a parameterless method.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		// A null list returns null silently here; NGUI's Add also logs a warning.
		if (list == null) return null;
		for (int i = 0; i < list.Count; ++i)
			if (list[i].mCallback == callback) return list[i];
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
			list[i].Execute();
	}
}
