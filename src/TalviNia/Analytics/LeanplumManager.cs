using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalviNia.Analytics
{
	// Class: LeanplumManager
	//
	// The game's Leanplum variables: each is registered with its default value
	// (AddVariable) before Initialize, and read by name. This build talks to no
	// Leanplum server, so the variables keep their defaults and Initialize
	// finishes at once.
	//
	public class LeanplumManager : Singleton<LeanplumManager>
	{
		public enum LeanplumMode
		{
			Development,
			Production,
		}

		private class Variable : ILeanplumVariable
		{
			public string name;
			public object value;
			public Action<string> onValueChanged;

			public string valueString
			{
				get { return value != null ? value.ToString() : string.Empty; }
			}
		}

		// The registered variables by name; a name never registered reads as a variable with no value.
		public class VariableTable : Dictionary<string, ILeanplumVariable>
		{
			public new ILeanplumVariable this[string name]
			{
				get
				{
					ILeanplumVariable variable;
					return name != null && TryGetValue(name, out variable) ? variable : new Variable { name = name };
				}
				set { base[name] = value; }
			}
		}

		public static VariableTable variables = new VariableTable();

		public bool initialized { get; private set; }
		public bool initializing { get; private set; }

		public static new void ResetStaticVariables()
		{
			variables = new VariableTable();
			SingletonResetStaticVariables();
		}

		public static string GetDeviceID()
		{
			return SystemInfo.deviceUniqueIdentifier;
		}

		public void AddVariable<T>(string name, T defaultValue, Action<string> onValueChanged)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			variables[name] = new Variable { name = name, value = defaultValue, onValueChanged = onValueChanged };
		}

		public ILeanplumVariable GetVariable(string name)
		{
			ILeanplumVariable variable;
			if (name != null && variables.TryGetValue(name, out variable))
			{
				return variable;
			}
			return new Variable { name = name };
		}

		public void Initialize(string appId, string accessKey, string appVersion, LeanplumMode mode, string userId, bool fetchVariables)
		{
			if (initialized || initializing)
			{
				return;
			}
			initializing = true;
			Debug.Log("[LeanplumManager] " + mode + " start for user " + userId + " (app " + appVersion + "): no Leanplum server, variables keep their defaults");
			initializing = false;
			initialized = true;
		}

		// Events go nowhere in this build, so there is nothing waiting to be sent.
		public void FlushEvents()
		{
		}
	}
}
