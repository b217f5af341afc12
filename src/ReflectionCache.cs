/*
 * Keeps one lazily made cache of reflection results. It holds per-type entries listing public,
 * settable instance fields and read-write properties, a way to build each type, and text parsing
 * into primitive values. It also holds types found by name across all loaded assemblies, the
 * concrete types assignable to a base type, and enum names. Each lookup fills its dictionary on
 * the first miss and answers from it afterwards. ResetStaticVariables drops the instance, so the
 * next access rebuilds everything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using GARLETOR;

/// <summary>
/// Caches what reflection says about types: their public members, how to build them, and types by name.
/// </summary>
public sealed class ReflectionCache
{
    /// <summary>
    /// Wraps one field or one property behind a single get/set pair. Exactly one of _field and
    /// _property is set, depending on the constructor used, and GetValue and SetValue check _field
    /// first.
    /// </summary>
    public sealed class MemberEntry
    {
        public string name;
        public Type type;
        public ICollection<Type> attributeTypes;

        readonly FieldInfo _field;
        readonly PropertyInfo _property;

        public MemberEntry(FieldInfo field)
        {
            _field = field;
            name = field.Name;
            type = field.FieldType;
            attributeTypes = GetAttributeTypes(field);
        }

        public MemberEntry(PropertyInfo property)
        {
            _property = property;
            name = property.Name;
            type = property.PropertyType;
            attributeTypes = GetAttributeTypes(property);
        }

        /// <summary>
        /// Attribute types are collected with inherit set to true and kept in a set, so a member
        /// with two attributes of one type lists that type once.
        /// </summary>
        static ICollection<Type> GetAttributeTypes(MemberInfo member)
        {
            HashSet<Type> types = new HashSet<Type>();
            foreach (object attribute in member.GetCustomAttributes(true))
            {
                types.Add(attribute.GetType());
            }
            return types;
        }

        public object GetValue(object instance)
        {
            return _field != null ? _field.GetValue(instance) : _property.GetValue(instance, null);
        }

        public void SetValue(object instance, object value)
        {
            if (_field != null)
            {
                _field.SetValue(instance, value);
            }
            else
            {
                _property.SetValue(instance, value, null);
            }
        }
    }

    /// <summary>
    /// Built once per Type through GetTypeEntry. members keeps discovery order (fields first, then
    /// properties), and membersByName indexes the same entries.
    /// </summary>
    public sealed class TypeEntry
    {
        public readonly string name;
        public readonly Type type;
        public readonly PrimitiveType primitiveType;
        public readonly List<MemberEntry> members = new List<MemberEntry>();
        public readonly IDictionary<string, MemberEntry> membersByName = new Dictionary<string, MemberEntry>();
        public readonly Func<object> InvokeDefaultConstructor;

        public TypeEntry(Type type)
        {
            this.type = type;
            // FullName is null for generic parameters, so the short name is used then.
            name = type.FullName ?? type.Name;
            primitiveType = GetPrimitiveType(type);

            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Readonly and const fields are skipped because they cannot be set through the
                // entry.
                if (field.IsInitOnly || field.IsLiteral)
                {
                    continue;
                }
                Add(new MemberEntry(field));
            }

            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only non-indexed properties with both accessors count. The next check also drops
                // properties whose getter or setter is not public, because GetGetMethod and
                // GetSetMethod without arguments return only public accessors.
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                if (property.GetGetMethod() == null || property.GetSetMethod() == null)
                {
                    continue;
                }
                Add(new MemberEntry(property));
            }

            // A builder is offered only for concrete, closed, non-primitive types; otherwise
            // InvokeDefaultConstructor stays null and callers must check for it. A value type with
            // no declared parameterless constructor uses Activator, which gives the zeroed value.
            if (!type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters && primitiveType == PrimitiveType.None)
            {
                ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
                if (constructor != null)
                {
                    InvokeDefaultConstructor = () => constructor.Invoke(null);
                }
                else if (type.IsValueType)
                {
                    InvokeDefaultConstructor = () => Activator.CreateInstance(type);
                }
            }
        }

        void Add(MemberEntry member)
        {
            // The first member found under a name wins, and later ones with that name are kept out
            // of both collections.
            if (membersByName.ContainsKey(member.name))
            {
                return;
            }
            members.Add(member);
            membersByName[member.name] = member;
        }

        static PrimitiveType GetPrimitiveType(Type type)
        {
            // Enums are tested first because Type.GetTypeCode of an enum returns the code of its
            // underlying integer type.
            if (type.IsEnum)
            {
                return PrimitiveType.Enum;
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return PrimitiveType.Bool;
                case TypeCode.Char: return PrimitiveType.Char;
                case TypeCode.Byte: return PrimitiveType.Byte;
                case TypeCode.SByte: return PrimitiveType.SByte;
                case TypeCode.Int16: return PrimitiveType.Short;
                case TypeCode.UInt16: return PrimitiveType.UShort;
                case TypeCode.Int32: return PrimitiveType.Int;
                case TypeCode.UInt32: return PrimitiveType.UInt;
                case TypeCode.Int64: return PrimitiveType.Long;
                case TypeCode.UInt64: return PrimitiveType.ULong;
                case TypeCode.Single: return PrimitiveType.Float;
                case TypeCode.Double: return PrimitiveType.Double;
                case TypeCode.Decimal: return PrimitiveType.Decimal;
                case TypeCode.String: return PrimitiveType.String;
            }
            return PrimitiveType.None;
        }

        /// <summary>
        /// Builds a value of this type from its text; null when the type is not a primitive, an enum, a string or an array of
        /// these, or the text does not parse.
        /// </summary>
        public object ConstructPrimitiveType(string value)
        {
            if (primitiveType == PrimitiveType.String)
            {
                return value ?? string.Empty;
            }

            // An array of such values is written in one cell, its values separated by ';'.
            if (type.IsArray && primitiveType == PrimitiveType.None)
            {
                // Each element is parsed by its own entry. An empty or null text gives a
                // zero-length array. Example: an int[] and the text "3;;7" split into "3", "" and
                // "7", and the empty middle part becomes 0 through Activator.
                TypeEntry element = Instance.GetTypeEntry(type.GetElementType());
                string[] parts = string.IsNullOrEmpty(value) ? new string[0] : value.Split(';');
                Array array = Array.CreateInstance(element.type, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    array.SetValue(element.ConstructPrimitiveType(parts[i]), i);
                }
                return array;
            }

            // Arrays are handled before this test because an array type also has primitiveType
            // None.
            if (primitiveType == PrimitiveType.None)
            {
                return null;
            }

            // Null or empty text gives the type's default value: 0, false or the enum's zero
            // value.
            if (string.IsNullOrEmpty(value))
            {
                return Activator.CreateInstance(type);
            }

            try
            {
                if (primitiveType == PrimitiveType.Enum)
                {
                    // Enum names match case-insensitively; Enum.Parse also accepts a numeric
                    // string.
                    return Enum.Parse(type, value.Trim(), true);
                }
                if (primitiveType == PrimitiveType.Bool)
                {
                    string trimmed = value.Trim();
                    // Bools take "1" and "0" as well as the words that bool.Parse accepts
                    // case-insensitively, such as "True".
                    if (trimmed == "1")
                    {
                        return true;
                    }
                    if (trimmed == "0")
                    {
                        return false;
                    }
                    return bool.Parse(trimmed);
                }
                // Numbers parse with the invariant culture, so "1.5" means one and a half whatever
                // the device's locale. A char needs a one-character text.
                return Convert.ChangeType(value.Trim(), type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Any parse failure returns null instead of throwing, including an overflow such
                // as "300" for a byte.
                return null;
            }
        }
    }

    static ReflectionCache _instance;

    readonly Dictionary<Type, TypeEntry> _typeEntries = new Dictionary<Type, TypeEntry>();
    readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();
    readonly Dictionary<Type, IList<Type>> _derivedTypes = new Dictionary<Type, IList<Type>>();
    readonly Dictionary<Enum, string> _enumNames = new Dictionary<Enum, string>();
    List<Type> _allTypes;

    /// <summary>
    /// Created on first access without locking; after ResetStaticVariables the next access starts
    /// with empty caches.
    /// </summary>
    public static ReflectionCache Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ReflectionCache();
            }
            return _instance;
        }
    }

    public static void ResetStaticVariables()
    {
        _instance = null;
    }

    /// <summary>
    /// Filled once, when first needed, from the assemblies loaded at that moment, so assemblies
    /// loaded later are not seen until a reset. When an assembly throws
    /// ReflectionTypeLoadException, the types that did load are kept and the null slots are
    /// skipped.
    /// </summary>
    List<Type> AllTypes
    {
        get
        {
            if (_allTypes == null)
            {
                _allTypes = new List<Type>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type type in types)
                    {
                        if (type != null)
                        {
                            _allTypes.Add(type);
                        }
                    }
                }
            }
            return _allTypes;
        }
    }

    /// <summary>
    /// Returns null for null. Otherwise it builds each type's entry once and hands back the same
    /// instance on later calls.
    /// </summary>
    public TypeEntry GetTypeEntry(Type type)
    {
        if (type == null)
        {
            return null;
        }

        TypeEntry entry;
        if (!_typeEntries.TryGetValue(type, out entry))
        {
            entry = new TypeEntry(type);
            _typeEntries[type] = entry;
        }
        return entry;
    }

    public TypeEntry GetTypeEntry(string typeName)
    {
        return GetTypeEntry(FindType(typeName));
    }

    /// <summary>
    /// The type of that name, tried under each namespace in turn (an empty one for the name as given).
    /// </summary>
    public Type GetType(string[] namespaces, string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }

        // The name as given is tried before the namespaces. Example: with namespaces ["Game", ""]
        // and "Foo", the order is "Foo", "Game.Foo", then "Foo" again.
        Type type = FindTypeByFullName(typeName);
        if (type != null || namespaces == null)
        {
            return type;
        }

        foreach (string ns in namespaces)
        {
            string fullName = string.IsNullOrEmpty(ns) ? typeName : ns + "." + typeName;
            type = FindTypeByFullName(fullName);
            if (type != null)
            {
                return type;
            }
        }
        return null;
    }

    /// <summary>
    /// Type.GetType with a bare full name searches only the calling assembly and mscorlib, so other
    /// assemblies are scanned through AllTypes. Only hits are cached, so a name that is not found
    /// is searched again on every call.
    /// </summary>
    Type FindTypeByFullName(string fullName)
    {
        Type type;
        if (_typesByName.TryGetValue(fullName, out type))
        {
            return type;
        }

        type = Type.GetType(fullName, false);
        if (type == null)
        {
            foreach (Type candidate in AllTypes)
            {
                if (candidate.FullName == fullName)
                {
                    type = candidate;
                    break;
                }
            }
        }

        if (type != null)
        {
            _typesByName[fullName] = type;
        }
        return type;
    }

    /// <summary>
    /// When no full name matches, the first type whose short Name matches is taken, in assembly
    /// order, and cached under the short name. Two types with the same name in different namespaces
    /// therefore resolve to whichever is met first.
    /// </summary>
    Type FindType(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }

        Type type = FindTypeByFullName(typeName);
        if (type != null)
        {
            return type;
        }

        foreach (Type candidate in AllTypes)
        {
            if (candidate.Name == typeName)
            {
                _typesByName[typeName] = candidate;
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Every concrete type that can be used as a T.
    /// </summary>
    public IList<Type> FindDerivedTypes<T>()
    {
        Type baseType = typeof(T);

        IList<Type> result;
        // The scan runs once per base type, and the base type itself is included when it is
        // concrete. Callers get a fresh copy, so changing the returned list does not alter the
        // cache.
        if (!_derivedTypes.TryGetValue(baseType, out result))
        {
            result = new List<Type>();
            foreach (Type type in AllTypes)
            {
                if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
                {
                    continue;
                }
                if (baseType.IsAssignableFrom(type))
                {
                    result.Add(type);
                }
            }
            _derivedTypes[baseType] = result;
        }
        return new List<Type>(result);
    }

    /// <summary>
    /// Caches each enum value's ToString result, keyed by the boxed value. Non-enum values are
    /// converted with ToString each time, and null gives null.
    /// </summary>
    public string EnumToString<TEnum>(TEnum value)
    {
        Enum key = value as Enum;
        if (key == null)
        {
            return value == null ? null : value.ToString();
        }

        string name;
        if (!_enumNames.TryGetValue(key, out name))
        {
            name = key.ToString();
            _enumNames[key] = name;
        }
        return name;
    }
}
