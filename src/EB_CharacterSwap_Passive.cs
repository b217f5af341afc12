/*
 * Wraps a SimSwapCharacterPassive as the editable, serializable tunable object of an event
 * behaviour, and uses reflection to expose the effect bundle lists nested one level inside it.
 * GetEffectBundleFields finds where those lists are declared, and GetValueFromNestedField reads a
 * named list back from the swapRuleOutcome instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lornetro;

[System.Serializable]
public class EB_CharacterSwap_Passive : EventBehaviourScriptableObject, IEffectBundleFieldOwner
{
    [UnityEngine.SerializeField]
    public SimSwapCharacterPassive simSwapCharacterPassive;

    public override SimTunableObject GetTunableObject()
    {
        return simSwapCharacterPassive;
    }

    public override void SetTunableObject(SimTunableObject data)
    {
        simSwapCharacterPassive = (SimSwapCharacterPassive) data;
    }

    IDictionary<string, FieldInfo> IEffectBundleFieldOwner.GetEffectBundleFields()
    {
        // Only public, class-typed, non-string fields are scanned; for each one,
        // GetNestedEffectBundleFields keeps that type's public List<SimEffectBundle> fields. The
        // results are keyed by field name, so two matching fields with the same name make
        // ToDictionary throw.
        var fields = typeof(SimSwapCharacterPassive).GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(x => x.FieldType.IsClass && x.FieldType != typeof(string))
            .SelectMany(x => GetNestedEffectBundleFields(x))
            .ToDictionary(x => x.Name, x => x);

        return fields;
    }

    private IEnumerable<FieldInfo> GetNestedEffectBundleFields(FieldInfo field)
    {
        return field.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(x => x.FieldType == typeof(List<SimEffectBundle>));
    }

    object IEffectBundleFieldOwner.GetValueFromNestedField(string fieldName)
    {
        // Lookup is by name on swapRuleOutcome alone, so only lists declared there can be read
        // back.
        var fieldInfo = simSwapCharacterPassive.swapRuleOutcome.GetType().GetField(fieldName);

        // A matching field of any other type returns null rather than its value.
        if (fieldInfo.FieldType != typeof(List<SimEffectBundle>))
        {
            return null;
        }

        return fieldInfo.GetValue(simSwapCharacterPassive.swapRuleOutcome);
    }
}
