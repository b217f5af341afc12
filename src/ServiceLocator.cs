using System;
using System.Collections.Generic;

/// <summary>
/// ServiceLocator.cs
/// 
/// Utility class for accessing globally available services or systems, attaching those services
/// behind an abstract interface.  Services can be registered via a MonoBehaviour's Awake method,
/// or using SimServiceLocator (which makes use of UnityEngine).  By keeping this class free of
/// UnityEngine bindings, we don't have to worry about the Unity framework calling methods on an
/// object before it starts executing.
/// 
/// Notes:
/// * For making system fields global to a scene, consider using SimServiceLocator instead of
///   relying on the Singleton pattern.  Singleton the fields are explicitely set to null when the
///   component or MonoBehaviour is destroyed.  SimServiceLocator automatically clears itself whenever
///   a new scene is loaded.
/// 
/// Usage:
///  * Register a service (e.g. when we load the data warehouse):
///    ServiceLocator.Register<IDataWarehouse>( dw );
///    
///  * Get a service back:
///    IDataWarehouse dw = ServiceLocator.Get<IDataWarehouse>();
///   
/// </summary>
public static class ServiceLocator
{
    private static Dictionary<System.Type, object> serviceMap = new Dictionary<System.Type, object>();

    /// <summary>
    /// Register a service.
    /// </summary>
    /// <typeparam name="T">The type being registered</typeparam>
    /// <param name="service">The service object being registered</param>
    public static void Register<T>(T service)
    {
        if (service == null)
        {
            return;
        }

        if (serviceMap.ContainsKey(typeof(T)))
        {
            throw new Exception(typeof(T) + " is already registered with the ServiceLocator");
        }

        serviceMap[typeof(T)] = service;
    }

    /// <summary>
    /// Unregister a service with the given type.  A service that was not previously registered will
    /// simply be ignored.
    /// </summary>
    /// <typeparam name="T">The type of service being unregistered</typeparam>
    public static void Unregister<T>()
    {
        serviceMap.Remove(typeof(T));
    }

    /// <summary>
    /// Fetch a service registered with the given type.
    /// </summary>
    /// <typeparam name="T">The type of the service to fetch</typeparam>
    /// <returns>The service or null</returns>
    public static T Get<T>()
    {
        object service;

        if (serviceMap.TryGetValue(typeof(T), out service))
        {
            return (T)service;
        }

        return default(T);
    }

    /// <summary>
    /// Convenience method for determining whether a service with the given type has been registered
    /// or not.
    /// </summary>
    /// <typeparam name="T">The type to check</typeparam>
    /// <returns>Whether or not an object with the given type has been registered as a service.</returns>
    public static bool IsRegistered<T>()
    {
        if (serviceMap == null)
        {
            return false;
        }

        object service;
        return serviceMap.TryGetValue(typeof(T), out service);
    }

    /// <summary>
    /// Clears all services registered in this ServiceLocator.  After this method is called, all calls to
    /// ServiceLocator.Get<Type>() will return null until new instances are registered with the
    /// ServiceLocator.
    /// </summary>
    public static void Clear()
    {
        serviceMap.Clear();
    }

    public static void ResetStaticVaribles()
    {
        serviceMap = new Dictionary<System.Type, object>();
    }

}
