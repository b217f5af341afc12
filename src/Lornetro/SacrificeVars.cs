/*
 * Holds the sacrifice tuning in public static fields. Initialize fills them by reflection,
 * matching each variable's name to a field of the same name. The two block lists stay raw strings
 * and are parsed into id arrays on each call of GetSacrificeBlockList or GetSellBlockList. Until
 * Initialize runs, the numbers keep their zero defaults and the lists are empty.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Lornetro
{
	/// <summary>
	/// The sacrifice and vortex tuning, read by name from the sacrifice variables data.
	/// </summary>
	public static class SacrificeVars
	{
		public static int unlockReqRank;
		public static int maxSacrifices;
		public static float resetAfterDuration;
		public static int vortexLootRolls;
		public static float skillShardValue;
		public static float rarityLevelFloat1;
		public static float rarityLevelFloat2;
		public static float rarityLevelFloat3;
		public static float rarityLevelFloat4;
		public static float rarityLevelFloat5;

		// Item definition ids that may not be sacrificed or sold, separated by ','.
		public static string sacrificeBlockList = string.Empty;
		public static string sellBlockList = string.Empty;

		public static long[] GetSacrificeBlockList()
		{
			return ParseIds(sacrificeBlockList);
		}

		public static long[] GetSellBlockList()
		{
			return ParseIds(sellBlockList);
		}

		private static long[] ParseIds(string list)
		{
			List<long> ids = new List<long>();
			// A null or empty list gives an empty array. Parts that are not whole numbers after
			// trimming are skipped, so "4, ,7" gives [4, 7].
			if (!string.IsNullOrEmpty(list))
			{
				foreach (string part in list.Split(','))
				{
					long id;
					if (long.TryParse(part.Trim(), out id))
					{
						ids.Add(id);
					}
				}
			}
			return ids.ToArray();
		}

		internal static void Initialize(SimDataManager manager)
		{
			Type type = typeof(SacrificeVars);
			// Only version 1 of the sacrifice variables data is read.
			foreach (KeyValuePair<int, SimTunableObject> pair in manager.GetAllTunableObjectsOfType(SimDataTypes.SacrificeVariables, 1))
			{
				SimVariableDefinition variable = pair.Value as SimVariableDefinition;
				FieldInfo field = variable != null ? type.GetField(variable.name, BindingFlags.Public | BindingFlags.Static) : null;
				// A variable with no public static field of its name, or an object that is not a
				// variable definition, is logged and skipped. The other variables still load.
				if (field == null)
				{
					GARLETORDebug.LogError(string.Format("No static field found for Library.SacrificeVariable with name {0}.", pair.Value.name));
					continue;
				}
				if (field.FieldType == typeof(int))
				{
					// int.Parse throws on a value that is not an integer, and the exception leaves
					// Initialize before the remaining variables are set.
					field.SetValue(null, int.Parse(variable.value));
				}
				else if (field.FieldType == typeof(float))
				{
					// Floats are parsed with the invariant culture, so "0.5" reads as one half
					// whatever the device's locale is.
					field.SetValue(null, float.Parse(variable.value, System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					// Any other field type, such as the block list strings, takes the raw text.
					field.SetValue(null, variable.value);
				}
			}
		}
	}
}
