// Part of the Unity stand-in (no Unity counterpart): the host's asset database. The host registers the prefabs and
// assets its project would hold under their Resources paths; Resources.Load hands them out before looking for files.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Assets
	{
		static readonly Dictionary<string, Func<Object>> makers = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> made = new Dictionary<string, Object>();

		public static void Register(string path, Func<Object> make)
		{
			makers[path] = make;
			made.Remove(path);
		}

		internal static Object Find(string path, Type type)
		{
			Object asset;
			if (!made.TryGetValue(path, out asset))
			{
				Func<Object> make;
				if (!makers.TryGetValue(path, out make))
					return null;
				made[path] = asset = make();
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
