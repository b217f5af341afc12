using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's tuning values. A tuning text has one value a line, "Type.field=value" (lines starting with # are
/// comments); each value is set on the public static field it names, where there is one.
/// The handler registered after loading remembers which texts were applied.
/// </summary>
public class TuningDataHandler
{
	public readonly string name;
	public readonly bool hasOnlineTuning;
	public readonly string onlineTuning;
	public readonly string offlineTuning;

	public TuningDataHandler(string name, bool hasOnlineTuning, string onlineTuning, string offlineTuning)
	{
		this.name = name;
		this.hasOnlineTuning = hasOnlineTuning;
		this.onlineTuning = onlineTuning;
		this.offlineTuning = offlineTuning;
	}

	/// <summary>
	/// Applies every value of the tuning text; a later text overrides the values of an earlier one.
	/// </summary>
	public static void UpdateAllTuningData(string tuningText)
	{
		if (string.IsNullOrEmpty(tuningText))
		{
			return;
		}

		foreach (string rawLine in tuningText.Split('\n'))
		{
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
			{
				continue;
			}

			int equals = line.IndexOf('=');
			if (equals <= 0)
			{
				continue;
			}

			string key = line.Substring(0, equals).Trim();
			string value = line.Substring(equals + 1).Trim();
			Apply(key, value);
		}
	}

	static void Apply(string key, string value)
	{
		int dot = key.LastIndexOf('.');
		if (dot <= 0)
		{
			return;
		}

		ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(key.Substring(0, dot));
		if (typeEntry == null)
		{
			return;
		}

		FieldInfo field = typeEntry.type.GetField(key.Substring(dot + 1), BindingFlags.Public | BindingFlags.Static);
		if (field == null || field.IsLiteral || field.IsInitOnly)
		{
			return;
		}

		object typedValue = ReflectionCache.Instance.GetTypeEntry(field.FieldType).ConstructPrimitiveType(value);
		if (typedValue == null)
		{
			Debug.LogWarning("TuningDataHandler: " + key + " can't take the value " + value);
			return;
		}
		field.SetValue(null, typedValue);
	}
}
