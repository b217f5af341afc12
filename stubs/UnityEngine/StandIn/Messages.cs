// Part of the Unity stand-in (no Unity counterpart): calls a script's messages (Awake, Update ...) by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		static MethodInfo Find(Type type, string name, int argCount)
		{
			var key = (type, name, argCount);
			MethodInfo found;
			if (cache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount)
					{
						found = m;
						break;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		public static bool Has(MonoBehaviour target, string name, int argCount = 0)
		{
			return Find(target.GetType(), name, argCount) != null;
		}

		// Calls the message if the script has it; exceptions are logged as Unity does.
		public static void Call(Object target, string name)
		{
			MethodInfo m = Find(target.GetType(), name, 0);
			if (m == null)
				return;
			object result = Run(target, m, null);
			System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
			MonoBehaviour b = target as MonoBehaviour;
			// Any message that returns an IEnumerator is started as a coroutine here, Update
			// included; Unity allows this only for some, such as Start.
			if (routine != null && b != null && b.gameObject != null && b.gameObject.activeInHierarchy)
				b.StartCoroutine(routine);
		}

		public static bool Send(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name, 1) ?? Find(target.GetType(), name, 0);
			if (m == null)
				return false;
			Run(target, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			return true;
		}

		internal static object Invoke(MonoBehaviour target, string name, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
				return null;
			}
			return Run(target, m, args.Length == 0 ? null : args);
		}

		static object Run(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				// With FrameLoop.ThrowExceptions set, this rethrows, unlike Unity, which only logs
				// a script's exception and goes on.
				FrameLoop.Report(e.InnerException ?? e);
				return null;
			}
		}
	}
}
