using System;
using System.Collections.Generic;

/// <summary>
/// The game's master data holders, one of each type, made on first use.
/// </summary>
public static class GameDataManager
{
	private static readonly Dictionary<Type, object> scripts = new Dictionary<Type, object>();

	public static T GetScript<T>() where T : class, new()
	{
		object script;
		if (!scripts.TryGetValue(typeof(T), out script))
		{
			script = new T();
			scripts[typeof(T)] = script;
		}
		return (T)script;
	}
}
