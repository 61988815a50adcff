/*
 * Keeps one combined delegate per event type in a static table and calls it on broadcast.
 * AddListener creates the entry and checks the new callback's delegate type against what is
 * stored. RemoveListener subtracts the callback and drops the entry once nothing is left.
 * Broadcast casts the stored delegate to the type matching its arguments and throws on a mismatch;
 * with no listeners it does nothing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Typed event bus keyed by eEventType. Every listener of one event must have the same signature.
/// </summary>
public static class EventCenter
{
    /// <summary>
    /// Each value is the combined delegate of one event, all of one delegate type.
    /// </summary>
    private static Dictionary<eEventType, Delegate> m_EventTable = new Dictionary<eEventType, Delegate>();

    /// <summary>
    /// The null entry is added before the check so that the cast and + in AddListener find the key.
    /// An empty entry accepts any signature.
    /// </summary>
    private static void OnListenerAdding(eEventType eventType, Delegate callBack)
    {
        if (!m_EventTable.ContainsKey(eventType))
            m_EventTable.Add(eventType, null);
        Delegate d = m_EventTable[eventType];
        if (d != null && d.GetType() != callBack.GetType())
            throw new Exception(string.Format("EventCenter: cannot add a {0} listener to event {1}, whose listeners are {2}", callBack.GetType(), eventType, d.GetType()));
    }

    /// <summary>
    /// Dropping the emptied key lets the event later take listeners of another signature.
    /// </summary>
    private static void OnListenerRemoved(eEventType eventType)
    {
        if (m_EventTable.ContainsKey(eventType) && m_EventTable[eventType] == null)
            m_EventTable.Remove(eventType);
    }

    /// <summary>
    /// A missing entry is not an error, and removal then just returns. A wrong delegate type throws
    /// even if that callback was never added.
    /// </summary>
    private static bool CanRemove(eEventType eventType, Delegate callBack)
    {
        Delegate d;
        if (!m_EventTable.TryGetValue(eventType, out d) || d == null)
            return false;
        if (d.GetType() != callBack.GetType())
            throw new Exception(string.Format("EventCenter: cannot remove a {0} listener from event {1}, whose listeners are {2}", callBack.GetType(), eventType, d.GetType()));
        return true;
    }

    /// <summary>
    /// A broadcast whose argument types differ from the listeners' throws here instead of calling
    /// them.
    /// </summary>
    private static T GetCallBack<T>(eEventType eventType) where T : Delegate
    {
        Delegate d;
        if (!m_EventTable.TryGetValue(eventType, out d) || d == null)
            return null;
        T callBack = d as T;
        if (callBack == null)
            throw new Exception(string.Format("EventCenter: event {0} is broadcast as {1}, but its listeners are {2}", eventType, typeof(T), d.GetType()));
        return callBack;
    }

    public static void AddListener(eEventType eventType, CallBack callBack)
    {
        OnListenerAdding(eventType, callBack);
        // Casting null gives null, and null + callBack is callBack. Adding the same callback twice
        // registers it twice, and a broadcast then calls it twice.
        m_EventTable[eventType] = (CallBack)m_EventTable[eventType] + callBack;
    }

    public static void AddListener<T>(eEventType eventType, CallBack<T> callBack)
    {
        OnListenerAdding(eventType, callBack);
        m_EventTable[eventType] = (CallBack<T>)m_EventTable[eventType] + callBack;
    }

    public static void AddListener<T, X>(eEventType eventType, CallBack<T, X> callBack)
    {
        OnListenerAdding(eventType, callBack);
        m_EventTable[eventType] = (CallBack<T, X>)m_EventTable[eventType] + callBack;
    }

    public static void AddListener<T, X, Y>(eEventType eventType, CallBack<T, X, Y> callBack)
    {
        OnListenerAdding(eventType, callBack);
        m_EventTable[eventType] = (CallBack<T, X, Y>)m_EventTable[eventType] + callBack;
    }

    public static void AddListener<T, X, Y, Z>(eEventType eventType, CallBack<T, X, Y, Z> callBack)
    {
        OnListenerAdding(eventType, callBack);
        m_EventTable[eventType] = (CallBack<T, X, Y, Z>)m_EventTable[eventType] + callBack;
    }

    public static void RemoveListener(eEventType eventType, CallBack callBack)
    {
        if (!CanRemove(eventType, callBack)) return;
        // Subtraction removes the last matching occurrence and leaves the delegate unchanged when
        // the callback is absent. Removing the last one gives null, which OnListenerRemoved
        // clears.
        m_EventTable[eventType] = (CallBack)m_EventTable[eventType] - callBack;
        OnListenerRemoved(eventType);
    }

    public static void RemoveListener<T>(eEventType eventType, CallBack<T> callBack)
    {
        if (!CanRemove(eventType, callBack)) return;
        m_EventTable[eventType] = (CallBack<T>)m_EventTable[eventType] - callBack;
        OnListenerRemoved(eventType);
    }

    public static void RemoveListener<T, X>(eEventType eventType, CallBack<T, X> callBack)
    {
        if (!CanRemove(eventType, callBack)) return;
        m_EventTable[eventType] = (CallBack<T, X>)m_EventTable[eventType] - callBack;
        OnListenerRemoved(eventType);
    }

    public static void RemoveListener<T, X, Y>(eEventType eventType, CallBack<T, X, Y> callBack)
    {
        if (!CanRemove(eventType, callBack)) return;
        m_EventTable[eventType] = (CallBack<T, X, Y>)m_EventTable[eventType] - callBack;
        OnListenerRemoved(eventType);
    }

    public static void RemoveListener<T, X, Y, Z>(eEventType eventType, CallBack<T, X, Y, Z> callBack)
    {
        if (!CanRemove(eventType, callBack)) return;
        m_EventTable[eventType] = (CallBack<T, X, Y, Z>)m_EventTable[eventType] - callBack;
        OnListenerRemoved(eventType);
    }

    /// <summary>
    /// The delegate is fetched once and delegates are immutable, so listeners added or removed
    /// during a broadcast only count from the next one. A listener that throws stops the ones after
    /// it.
    /// </summary>
    public static void Broadcast(eEventType eventType)
    {
        CallBack callBack = GetCallBack<CallBack>(eventType);
        if (callBack != null) callBack();
    }

    public static void Broadcast<T>(eEventType eventType, T arg)
    {
        CallBack<T> callBack = GetCallBack<CallBack<T>>(eventType);
        if (callBack != null) callBack(arg);
    }

    public static void Broadcast<T, X>(eEventType eventType, T arg1, X arg2)
    {
        CallBack<T, X> callBack = GetCallBack<CallBack<T, X>>(eventType);
        if (callBack != null) callBack(arg1, arg2);
    }

    public static void Broadcast<T, X, Y>(eEventType eventType, T arg1, X arg2, Y arg3)
    {
        CallBack<T, X, Y> callBack = GetCallBack<CallBack<T, X, Y>>(eventType);
        if (callBack != null) callBack(arg1, arg2, arg3);
    }

    public static void Broadcast<T, X, Y, Z>(eEventType eventType, T arg1, X arg2, Y arg3, Z arg4)
    {
        CallBack<T, X, Y, Z> callBack = GetCallBack<CallBack<T, X, Y, Z>>(eventType);
        if (callBack != null) callBack(arg1, arg2, arg3, arg4);
    }
}
