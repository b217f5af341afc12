/*
 * Gathers the types derived from T through ReflectionCache and indexes them, so CompileTypes must
 * run before TypeNames or GetType give results. TypeNames holds full names sorted alphabetically,
 * while lookups are keyed by each type's ToString text.
 */
using System;
using System.Collections.Generic;

public class GraphNodeConstructor<T> : IGraphNodeConstructor
{
    IList<Type> _typeList = new List<Type>();
    readonly IDictionary<string, Type> _supportedTypesMap = new Dictionary<string, Type>();
    readonly IDictionary<Type, string[]> _typeTagsMap = new Dictionary<Type, string[]>();

    public GraphNodeConstructor()
    {
    }

    public string[] TypeNames { get; private set; }
    public string[] FilteredTypeNames { get; set; }

    public void CompileTypes()
    {
        _supportedTypesMap.Clear();

        _typeList = ReflectionCache.Instance.FindDerivedTypes<T>();
        CacheTypes();
    }

    public IDictionary<Type, string[]> GetTypeTagsMap()
    {
        return _typeTagsMap;
    }

    public Type GetType(string typeName)
    {
        if (!string.IsNullOrEmpty(typeName))
        {
            Type returnValue;
            _supportedTypesMap.TryGetValue(typeName, out returnValue);
            return returnValue;
        }

        // A null or empty name gives null, and so does a name that is not found.
        return null;
    }

    void CacheTypes()
    {
        TypeNames = new string[_typeList.Count];

        int i = 0;
        foreach (var type in _typeList)
        {
            string hashName = type.ToString();

            TypeNames[i++] = type.FullName;

            _supportedTypesMap[hashName] = type;
        }

        // Sorting happens after filling, so positions in TypeNames do not match the order of the
        // discovered type list.
        Array.Sort(TypeNames);
    }
}
