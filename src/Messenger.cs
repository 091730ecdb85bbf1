/*
 * A global table from event name to a multicast Callback. Adding combines handlers, so one added
 * twice runs twice. Removing takes one off and drops the name once none are left, and Broadcast
 * runs them in the order added.
 */
using System;
using System.Collections.Generic;

public delegate void Callback();

//无参消息 广播
public static class Messenger
{
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        eventTable.TryGetValue(eventType, out Delegate d);
        // For a new name d is null, and null plus a handler gives that handler alone.
        eventTable[eventType] = (Callback)d + handler;
    }

    public static void RemoveListener(string eventType, Callback handler)
    {
        if (!eventTable.TryGetValue(eventType, out Delegate d))
            return;
        d = (Callback)d - handler;
        if (d == null)
            eventTable.Remove(eventType);
        else
            eventTable[eventType] = d;
    }

    //没有监听者时什么也不做
    public static void Broadcast(string eventType)
    {
        if (eventTable.TryGetValue(eventType, out Delegate d))
            ((Callback)d)();
    }

    public static void Cleanup()
    {
        eventTable.Clear();
    }
}
