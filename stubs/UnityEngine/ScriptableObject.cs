// Stand-in for Unity's UnityEngine.ScriptableObject: a data object not attached to a GameObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			StandIn.SerializedDefaults.Fill(o);
			StandIn.Messages.Call(o, "Awake");
			StandIn.Messages.Call(o, "OnEnable");
			return o;
		}
	}
}
