// Stand-in for NGUI 3.x's EventDelegate (written for this project): a callback kept in a list such as UITweener.onFinished.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    public EventDelegate(Callback callback)
    {
        mCallback = callback;
    }

    public void Execute()
    {
        if (mCallback != null) mCallback();
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        return Add(list, callback);
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}
