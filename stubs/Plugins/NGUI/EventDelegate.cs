// Stand-in for NGUI's EventDelegate: a callback, or a method named on a MonoBehaviour, that a widget's event list runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] UnityEngine.Object[] mParameters;
    Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }
    /// A method that takes objects, as a prefab's delegate keeps its parameters; a copied prefab's point at the copy's.
    public EventDelegate(MonoBehaviour target, string methodName, params UnityEngine.Object[] parameters) { Set(target, methodName); mParameters = parameters; }

    public void Set(Callback call)
    {
        mCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        mCallback = null;
    }

    /// Calls the callback, or the named method (public or not, with the kept parameters) on the target.
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        var types = mParameters == null ? Type.EmptyTypes : Array.ConvertAll(mParameters, p => p.GetType());
        MethodInfo method = mTarget.GetType().GetMethod(mMethodName,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
            return false;
        }
        try
        {
            method.Invoke(mTarget, mParameters);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    bool Matches(Callback call)
    {
        return mCallback != null ? mCallback == call : call != null && mTarget == (call.Target as MonoBehaviour) && mMethodName == call.Method.Name;
    }

    /// Runs every delegate of the list in order.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
            if (del != null) del.Execute();
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        return Add(list, callback);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate found = list.Find(d => d != null && d.Matches(callback));
        if (found != null) return found;
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        return list != null && list.RemoveAll(d => d != null && d.Matches(callback)) > 0;
    }
}
