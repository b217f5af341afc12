
/// <summary>
/// Forwards each generic register, unregister, lookup and registration check straight to
/// ServiceLocator, adding no behaviour of its own.
/// </summary>
public static class BlackcombServiceLocator
{
    public static void Register<T>(T service)
    {
        ServiceLocator.Register<T>(service);
    }

    public static void Unregister<T>()
    {
        ServiceLocator.Unregister<T>();
    }

    public static T Get<T>()
    {
        return ServiceLocator.Get<T>();
    }

    public static bool IsRegistered<T>()
    {
        return ServiceLocator.IsRegistered<T>();
    }
}
