/*
 * Keeps the one instance in a static field that Instance fills lazily. For component types it
 * first searches the scene, then falls back to Create. Awake, Create and Register can set the
 * field; OnDestroy, Destroy and the reset methods clear it, so the next Instance call finds or
 * builds a new one.
 */
using System;
using UnityEngine;

// Class: Singleton
//
// One instance of T for the whole game. A MonoBehaviour T lives on its own
// GameObject (found in the scene, or made by Create); any other T is made
// with its parameterless constructor, or handed over with Register.
//
public class Singleton<T> : MonoBehaviour where T : class
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // Only component types are searched for, because FindObjectOfType cannot return a
                // plain class.
                if (typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    instance = FindObjectOfType(typeof(T)) as T;
                }
                if (instance == null)
                {
                    Create();
                }
            }
            return instance;
        }
    }

    public static bool Exists
    {
        get { return instance != null; }
    }

    public static bool HasInstance
    {
        get { return Exists; }
    }

    public static T Create()
    {
        if (instance != null)
        {
            return instance;
        }

        if (typeof(Component).IsAssignableFrom(typeof(T)))
        {
            GameObject go = new GameObject(typeof(T).Name);
            // The new GameObject survives scene loads, so the instance outlives the scene that
            // created it.
            DontDestroyOnLoad(go);
            T component = go.AddComponent(typeof(T)) as T;
            // AddComponent runs Awake, which may already have set instance; this keeps that value.
            if (instance == null)
            {
                instance = component;
            }
        }
        else
        {
            // The true flag lets a non-public parameterless constructor be used.
            instance = (T)Activator.CreateInstance(typeof(T), true);
        }
        return instance;
    }

    public static void Register<U>(U value) where U : T
    {
        // Overwrites any existing instance without destroying it.
        instance = value;
    }

    public static void Destroy()
    {
        T current = instance;
        // Cleared before destruction, so OnDestroy's check finds nothing left to clear.
        instance = null;
        Component component = current as Component;
        if (component != null)
        {
            Destroy(component.gameObject);
        }
        else if (current is IDisposable)
        {
            ((IDisposable)current).Dispose();
        }
    }

    public static void SingletonResetStaticVariables()
    {
        instance = null;
    }

    public static void ResetStaticVariables()
    {
        SingletonResetStaticVariables();
    }

    protected virtual void Awake()
    {
        // A second component's Awake leaves the first one in place.
        if (instance == null)
        {
            instance = this as T;
        }
    }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the field; destroying another copy leaves it set.
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }
}
