// Stand-in for NGUI's EventDelegate: a callback held in a list and run on an event.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	/// <summary>
	/// This stub wraps only a direct parameterless callback, while NGUI's EventDelegate can also
	/// name a target object and method and carry parameters.
	/// </summary>
	private Callback mCallback;

	private bool oneShot;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public bool Execute()
	{
		if (mCallback == null)
		{
			return false;
		}
		mCallback();
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return mCallback == null;
		}
		if (obj is Callback callback)
		{
			return Equals(mCallback, callback);
		}
		EventDelegate other = obj as EventDelegate;
		return other != null && Equals(mCallback, other.mCallback);
	}

	public override int GetHashCode()
	{
		return mCallback != null ? mCallback.GetHashCode() : 0;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				list.RemoveAt(i);
				continue;
			}
			del.Execute();
			if (i >= list.Count)
			{
				break;
			}
			if (list[i] != del)
			{
				continue;
			}
			if (del.oneShot)
			{
				list.RemoveAt(i);
				continue;
			}
			++i;
		}
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
		{
			return null;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Equals(callback))
			{
				return del;
			}
		}
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			if (ev.Equals(list[i]))
			{
				return;
			}
		}
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return false;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
