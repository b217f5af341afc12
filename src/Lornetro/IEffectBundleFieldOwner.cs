using System.Collections.Generic;
using System.Reflection;

namespace Lornetro
{
    // An asset whose behaviour keeps effect bundles in nested fields, found by reflection.
    public interface IEffectBundleFieldOwner
    {
        IDictionary<string, FieldInfo> GetEffectBundleFields();

        object GetValueFromNestedField(string fieldName);
    }
}
