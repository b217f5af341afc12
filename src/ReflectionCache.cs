using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using GARLETOR.SimData.Enums;

/// <summary>
/// Caches what reflection finds about a type: its public fields and settable properties, how to
/// make one, and how to read one from the text of a data file.
/// </summary>
public class ReflectionCache
{
    public class MemberEntry
    {
        public string name;
        public Type type;
        public List<Type> attributeTypes = new List<Type>();

        private readonly FieldInfo field;
        private readonly PropertyInfo property;

        public MemberEntry(FieldInfo field)
        {
            this.field = field;
            name = field.Name;
            type = field.FieldType;
            AddAttributes(field.GetCustomAttributes(true));
        }

        public MemberEntry(PropertyInfo property)
        {
            this.property = property;
            name = property.Name;
            type = property.PropertyType;
            AddAttributes(property.GetCustomAttributes(true));
        }

        private void AddAttributes(object[] attributes)
        {
            for (int i = 0; i < attributes.Length; i++)
            {
                attributeTypes.Add(attributes[i].GetType());
            }
        }

        public object GetValue(object instance)
        {
            return field != null ? field.GetValue(instance) : property.GetValue(instance, null);
        }

        public void SetValue(object instance, object value)
        {
            if (field != null)
            {
                field.SetValue(instance, value);
            }
            else
            {
                property.SetValue(instance, value, null);
            }
        }
    }

    public class TypeEntry
    {
        public string name;
        public Type type;
        public PrimitiveType primitiveType;
        public List<MemberEntry> members = new List<MemberEntry>();
        public Dictionary<string, MemberEntry> membersByName = new Dictionary<string, MemberEntry>();
        public Func<object> InvokeDefaultConstructor;

        public TypeEntry(Type type)
        {
            this.type = type;
            name = type.FullName;
            primitiveType = GetPrimitiveType(type);

            if (primitiveType == PrimitiveType.None && !type.IsAbstract && !type.IsInterface)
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

            if (primitiveType == PrimitiveType.None)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    AddMember(new MemberEntry(field));
                }
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
                    {
                        AddMember(new MemberEntry(property));
                    }
                }
            }
        }

        private void AddMember(MemberEntry member)
        {
            if (membersByName.ContainsKey(member.name))
            {
                return;
            }
            members.Add(member);
            membersByName[member.name] = member;
        }

        private static PrimitiveType GetPrimitiveType(Type type)
        {
            if (type == typeof(string)) return PrimitiveType.String;
            if (type == typeof(bool)) return PrimitiveType.Bool;
            if (type == typeof(int)) return PrimitiveType.Int;
            if (type == typeof(long)) return PrimitiveType.Long;
            if (type == typeof(uint)) return PrimitiveType.UInt;
            if (type == typeof(ulong)) return PrimitiveType.ULong;
            if (type == typeof(float)) return PrimitiveType.Float;
            if (type == typeof(double)) return PrimitiveType.Double;
            if (type.IsEnum) return PrimitiveType.Enum;
            if (type.IsArray) return PrimitiveType.Array;
            return PrimitiveType.None;
        }

        /// <summary>
        /// Reads a value of this type from a data cell; null when the text does not fit the type.
        /// Arrays are written as items separated by ';' or ','.
        /// </summary>
        public object ConstructPrimitiveType(string text)
        {
            text = text ?? string.Empty;
            switch (primitiveType)
            {
                case PrimitiveType.String:
                    return text;
                case PrimitiveType.Bool:
                    if (text.Length == 0) return false;
                    if (text == "1") return true;
                    if (text == "0") return false;
                    return bool.Parse(text);
                case PrimitiveType.Int:
                    return text.Length == 0 ? 0 : int.Parse(text, CultureInfo.InvariantCulture);
                case PrimitiveType.Long:
                    return text.Length == 0 ? 0L : long.Parse(text, CultureInfo.InvariantCulture);
                case PrimitiveType.UInt:
                    return text.Length == 0 ? 0U : uint.Parse(text, CultureInfo.InvariantCulture);
                case PrimitiveType.ULong:
                    return text.Length == 0 ? 0UL : ulong.Parse(text, CultureInfo.InvariantCulture);
                case PrimitiveType.Float:
                    return text.Length == 0 ? 0f : float.Parse(text, CultureInfo.InvariantCulture);
                case PrimitiveType.Double:
                    return text.Length == 0 ? 0d : double.Parse(text, CultureInfo.InvariantCulture);
                case PrimitiveType.Enum:
                    if (text.Length == 0) return Activator.CreateInstance(type);
                    int number;
                    if (int.TryParse(text, out number)) return Enum.ToObject(type, number);
                    return Enum.Parse(type, text, true);
                case PrimitiveType.Array:
                    Type elementType = type.GetElementType();
                    TypeEntry elementEntry = Instance.GetTypeEntry(elementType);
                    string[] parts = text.Length == 0 ? new string[0] : text.Split(new char[] { ';', ',' });
                    Array array = Array.CreateInstance(elementType, parts.Length);
                    for (int i = 0; i < parts.Length; i++)
                    {
                        array.SetValue(elementEntry.ConstructPrimitiveType(parts[i].Trim()), i);
                    }
                    return array;
                default:
                    return null;
            }
        }
    }

    private static ReflectionCache instance;

    private readonly Dictionary<Type, TypeEntry> entriesByType = new Dictionary<Type, TypeEntry>();
    private readonly Dictionary<string, TypeEntry> entriesByName = new Dictionary<string, TypeEntry>();

    public static ReflectionCache Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ReflectionCache();
            }
            return instance;
        }
    }

    public static void ResetStaticVariables()
    {
        instance = null;
    }

    public TypeEntry GetTypeEntry(Type type)
    {
        if (type == null)
        {
            return null;
        }
        TypeEntry entry;
        if (!entriesByType.TryGetValue(type, out entry))
        {
            entry = new TypeEntry(type);
            entriesByType[type] = entry;
        }
        return entry;
    }

    // Types are looked up by full name, then by short name, in the game's assembly.
    public TypeEntry GetTypeEntry(string typeName)
    {
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }
        TypeEntry entry;
        if (entriesByName.TryGetValue(typeName, out entry))
        {
            return entry;
        }
        Type type = typeof(ReflectionCache).Assembly.GetType(typeName) ?? Type.GetType(typeName);
        if (type == null)
        {
            foreach (Type candidate in typeof(ReflectionCache).Assembly.GetTypes())
            {
                if (candidate.Name == typeName)
                {
                    type = candidate;
                    break;
                }
            }
        }
        entry = GetTypeEntry(type);
        entriesByName[typeName] = entry;
        return entry;
    }

    public IList<Type> FindDerivedTypes<T>()
    {
        List<Type> types = new List<Type>();
        foreach (Type type in typeof(T).Assembly.GetTypes())
        {
            if (!type.IsAbstract && typeof(T).IsAssignableFrom(type))
            {
                types.Add(type);
            }
        }
        return types;
    }
}
