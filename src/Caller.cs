/*
 * Keeps a string-keyed registry of callbacks and runs every callback stored under a signal name.
 * Listen appends a delegate to the list for a name and creates that list on first use.
 * CancelListen removes one matching delegate. Call and Call<T> walk the list from last to first
 * and cast each entry to the action type of that call. Destroy swaps in an empty registry, so
 * later calls find nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Caller {


    /// <summary>
    /// Each name maps to plain and generic actions alike; the delegate type is checked only by the
    /// cast in Call or Call&lt;T&gt;.
    /// </summary>
    private Dictionary<string, List<Delegate>> fakeEvents = new Dictionary<string, List<Delegate>>();
    public Caller() {
    }

    public void Listen(string toListen, Action action) {
        List<Delegate> mActions;
        if (!fakeEvents.TryGetValue(toListen, out mActions)) {
            mActions = new List<Delegate>();
            fakeEvents[toListen] = mActions;
        }
        mActions.Add(action);
    }
    public void Listen<T>(string toListen, Action<T> action) {
        List<Delegate> mActions;
        if (!fakeEvents.TryGetValue(toListen, out mActions))
        {
            mActions = new List<Delegate>();
            fakeEvents[toListen] = mActions;
        }
        mActions.Add(action);
    }
    public void CancelListen<T>(string toListen, Action<T> action) {
        List<Delegate> mActions;
        if (fakeEvents.TryGetValue(toListen, out mActions)) {
            mActions.Remove(action);
        }
    }
    public void CancelListen(string toListen, Action action) {
        if (fakeEvents.ContainsKey(toListen))
        {
            fakeEvents[toListen].Remove(action);
        }
    }

    public void Call(string signal) {
        List<Delegate> mActions;
        if (fakeEvents.TryGetValue(signal, out mActions)) {
            int i = mActions.Count;
            // Counting down from Count runs the newest listener first, and a callback that removes
            // its own entry leaves the lower indexes still to visit unchanged.
            while (i-- > 0) {
                ((Action)mActions[i])();
            }
        }
    }
    public void Call<T>(string signal, T param) {
        List<Delegate> mActions;
        if (fakeEvents.TryGetValue(signal, out mActions)) {
            int i = mActions.Count;
            // The cast succeeds only for delegates that were listened with the same T as this
            // call.
            while (i-- > 0) {
                ((Action<T>)mActions[i])(param);
            }
        }
    }

    public void Destroy() {
        fakeEvents = new Dictionary<string, List<Delegate>>();
    }
}
