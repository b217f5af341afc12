/*
 * Turns strings into values of a requested type. TryParse uses a parser registered for that exact
 * type; otherwise it asks ReflectionCache's type entry to build the value and reports false only
 * when that gives null. The built-in parsers map null or empty input to the type's default, to an
 * empty string, or to a key named key.
 */
using System;
using System.Collections.Generic;
using BTree;

public sealed class MappedParser
{
    readonly IDictionary<Type, Func<string, object>> _parserMap = new Dictionary<Type, Func<string, object>>();

    public MappedParser()
    {
        Init();
    }

    static object ParseBoolean(string value)
    {
        // Only the exact lowercase text true gives true; True, yes or 1 all give false.
        if (string.IsNullOrEmpty(value))
            return false;

        if (value.Equals("true", StringComparison.Ordinal))
            return true;

        if (value.Equals("false", StringComparison.Ordinal))
            return false;

        return false;
    }

    static object ParseInt(string value)
    {
        // Unlike the other numeric parsers, malformed or out-of-range text gives 0 here instead of
        // an exception.
        try
        {
            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value);
        }
        catch (Exception e)
        {
        }
        return 0;
    }

    static object ParseUnsignedInt(string value)
    {
        return (uint)(string.IsNullOrEmpty(value) ? 0 : uint.Parse(value));
    }

    static object ParseLong(string value)
    {
        return string.IsNullOrEmpty(value) ? 0L : long.Parse(value);
    }

    static object ParseUnsignedLong(string value)
    {
        return (ulong)(string.IsNullOrEmpty(value) ? 0L : (long)ulong.Parse(value));
    }

    static object ParseFloat(string value)
    {
        // float.Parse and double.Parse follow the current culture, so the accepted decimal
        // separator depends on the machine's settings.
        return string.IsNullOrEmpty(value) ? 0f : float.Parse(value);
    }

    static object ParseDouble(string value)
    {
        return string.IsNullOrEmpty(value) ? 0d : double.Parse(value);
    }

    static object ParseObject(string value)
    {
        return null;
    }

    static object ParseString(string value)
    {
        return value ?? string.Empty;
    }

    static object ParseBlackboardKey(string value)
    {
        string withDefault = string.IsNullOrEmpty(value) ? "key" : value;
        return new BlackboardKey(withDefault);
    }

    public bool TryParse(Type key, string value, out object result)
    {
        Func<string, object> rule;
        if (_parserMap.TryGetValue(key, out rule))
        {
            // A registered parser counts as success even when it returns null, as the object
            // parser always does.
            result = rule.Invoke(value);
            return true;
        }
        else
        {
            ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(key);
            result = typeEntry.ConstructPrimitiveType(value);
            if (result == null)
                return false;
        }
        return true;
    }

    void Init()
    {
        _parserMap.Clear();

        AddParser<int>(ParseInt);
        AddParser<uint>(ParseUnsignedInt);
        AddParser<long>(ParseLong);
        AddParser<ulong>(ParseUnsignedLong);
        AddParser<float>(ParseFloat);
        AddParser<double>(ParseDouble);
        AddParser<object>(ParseObject);
        AddParser<string>(ParseString);
        AddParser<bool>(ParseBoolean);
        AddParser<BlackboardKey>(ParseBlackboardKey);
    }

    public void AddParser<T>(Func<string, object> parser)
    {
        var type = typeof(T);
        // Registering the same type again replaces its parser.
        _parserMap[type] = parser;
    }

    public string GetKey(Type type)
    {
        ReflectionCache.TypeEntry typeEntry = ReflectionCache.Instance.GetTypeEntry(type);
        // Returns the name held by the type's ReflectionCache entry.
        string key = typeEntry.name;
        return key;
    }
}
