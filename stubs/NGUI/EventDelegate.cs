// Stand-in for NGUI 3.x's EventDelegate (written for this project): a callback kept in a list such as UITweener.onFinished.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    public void Execute()
    {
        if (mCallback != null) mCallback();
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}
