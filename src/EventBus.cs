using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's events: listeners register for an event type and every Send of that type reaches them at once, in the
/// order they registered. The type is the one Send names (Send&lt;CharacterEvent&gt; reaches CharacterEvent's listeners).
/// </summary>
public class EventBus : Singleton<EventBus>
{
    readonly Dictionary<Type, List<Delegate>> _listeners = new Dictionary<Type, List<Delegate>>();

    public static new void ResetStaticVariables()
    {
        Singleton<EventBus>.SingletonResetStaticVariables();
    }

    public void AddListener<T>(EventHandler<T> listener)
    {
        if (listener == null)
        {
            return;
        }

        List<Delegate> listeners;
        if (!_listeners.TryGetValue(typeof(T), out listeners))
        {
            listeners = new List<Delegate>();
            _listeners[typeof(T)] = listeners;
        }
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    public void RemoveListener<T>(EventHandler<T> listener)
    {
        List<Delegate> listeners;
        if (listener != null && _listeners.TryGetValue(typeof(T), out listeners))
        {
            listeners.Remove(listener);
        }
    }

    public void Send<T>(T args)
    {
        List<Delegate> listeners;
        if (!_listeners.TryGetValue(typeof(T), out listeners) || listeners.Count == 0)
        {
            return;
        }

        foreach (Delegate listener in listeners.ToArray())
        {
            try
            {
                ((EventHandler<T>)listener)(this, args);
            }
            catch (Exception e)
            {
                Debug.LogError("EventBus: a listener of " + typeof(T).Name + " failed: " + e);
            }
        }
    }
}
