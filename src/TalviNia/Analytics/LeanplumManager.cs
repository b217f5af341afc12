/*
 * Keeps a static table of named variables that game code registers with defaults, reads by name,
 * and can be told of when their values change. Initialize sets the app id for the chosen mode and
 * the app version, then starts the SDK. On success, and when fetchVariables is set, the fetched
 * values are merged into the table; FlushEvents does the same merge after a content update.
 * Tracking, user attributes and state advances pass straight to the SDK. ResetStaticVariables
 * replaces the table and resets the singleton.
 */
using System;
using System.Collections.Generic;
using LeanplumSDK;
using UnityEngine;

namespace TalviNia.Analytics
{
	// Class: LeanplumManager
	//
	// The game's Leanplum variables: each is registered with its default value
	// (AddVariable) before Initialize, and read by name. Initialize starts the
	// Leanplum SDK for the user; the values it fetches replace the defaults.
	//
	public class LeanplumManager : Singleton<LeanplumManager>, IAnalyticsProvider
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
				// A variable with no value reads as an empty string, so valueString never gives
				// null.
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
					// A missing or null name yields a fresh Variable instead of a
					// KeyNotFoundException, and that Variable is not added to the table.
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
			// Registering a name again replaces the earlier entry, including its value and
			// callback.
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
			// A call while a start is running or after it succeeded is ignored. A failed start
			// leaves initialized false, so a later call can try again.
			if (initialized || initializing)
			{
				return;
			}
			initializing = true;
			if (mode == LeanplumMode.Development)
			{
				Leanplum.SetAppIdForDevelopmentMode(appId, accessKey);
			}
			else
			{
				Leanplum.SetAppIdForProductionMode(appId, accessKey);
			}
			Leanplum.SetAppVersion(appVersion);
			Leanplum.Start(userId, success =>
			{
				if (success && fetchVariables)
				{
					SetFetchedVariables();
				}
				initializing = false;
				initialized = success;
			});
		}

		// Hands the events the SDK holds on, and takes the variables it fetches with them.
		public void FlushEvents()
		{
			Leanplum.ForceContentUpdate(SetFetchedVariables);
		}

		public void ForceFlushEvents()
		{
			FlushEvents();
		}

		public void TrackEvent(string eventName, double value, string info, IDictionary<string, object> parameters)
		{
			Leanplum.Track(eventName, value, info, parameters);
		}

		public void SetUserAttributes(IDictionary<string, object> attributes)
		{
			Leanplum.SetUserAttributes(attributes);
		}

		public void AdvanceTo(string state, string info, IDictionary<string, object> parameters)
		{
			Leanplum.AdvanceTo(state, info, parameters);
		}

		private void SetFetchedVariables()
		{
			foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)Leanplum.ObjectForKeyPath())
			{
				ILeanplumVariable known;
				// An entry stored under this name that is not a Variable goes to the first branch
				// and is overwritten.
				Variable variable = variables.TryGetValue(pair.Key, out known) ? known as Variable : null;
				if (variable == null)
				{
					// Names that are fetched but were never registered are added without a
					// callback.
					variables[pair.Key] = new Variable { name = pair.Key, value = pair.Value };
				}
				else if (!Equals(variable.valueString, Convert.ToString(pair.Value)))
				{
					// The comparison is on strings, so a registered int 5 and a fetched 5 count as
					// equal and fire no callback; only a changed value calls onValueChanged,
					// passing the new string.
					variable.value = pair.Value;
					if (variable.onValueChanged != null)
					{
						variable.onValueChanged(variable.valueString);
					}
				}
			}
		}
	}
}
