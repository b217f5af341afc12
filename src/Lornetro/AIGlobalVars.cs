/*
 * Fills this class's static fields from AI variable definitions by reflection, where each
 * definition's name selects a public or non-public static field of that exact name. Int fields
 * receive the value parsed with int.Parse, and any other field receives the raw string.
 */
namespace Lornetro
{
    using System;
    using System.Reflection;
    using UnityEngine;

    [Serializable]
    public class AIGlobalVars
    {
        public static int eddieSwapHPThresholdPercent;

        internal static void Initialize(SimDataManager manager)
        {
            var type = typeof (AIGlobalVars);
            var dict = manager.GetAllTunableObjectsOfType(SimDataTypes.AIVariable, 1);
            foreach (var pair in dict)
            {
                var globalVar = pair.Value;
                var field = type.GetField(globalVar.name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public);
                // Unmatched names are logged and skipped, so a new variable in the data needs a
                // matching static field here.
                if (field == null)
                {
                    GARLETORDebug.LogError(string.Format("No static field found for Library.AIGlobalVariable with name {0}.", globalVar.name));
                    continue;
                }
                if (field.FieldType == typeof (int))
                {
                    // int.Parse throws FormatException on non-numeric text, and the as-cast gives
                    // null for a definition that is not SimAIVariableDefinition, making the .value
                    // read throw.
                    field.SetValue(null, int.Parse((globalVar as SimAIVariableDefinition).value));
                }
                else
                {
                    field.SetValue(null, (globalVar as SimAIVariableDefinition).value);
                }
            }
        }
    }
}
