/*
 * Turns XML text into objects through XmlSerializer, caching one serializer per type in a static
 * map that XMLWriter also uses. ParseXMLSynchronous matches the root element's name against the
 * given types: a match yields one object, otherwise each child element with a matching name yields
 * one, in document order. Results stay in the instance's list until the next parse clears it.
 * ParseXmlString runs that whole path for a single type and picks out the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Reads objects from XML text with XmlSerializer. The document's root is one object of the given types,
/// or a wrapper element whose children are (as XMLWriter writes several objects).
/// </summary>
public class XMLReader
{
    /// <summary>
    /// Shared by every reader and writer; an entry lives until ResetStaticVariables clears it.
    /// </summary>
    static readonly Dictionary<Type, XmlSerializer> s_Serializers = new Dictionary<Type, XmlSerializer>();

    readonly List<object> _results = new List<object>();

    public static void ResetStaticVariables()
    {
        s_Serializers.Clear();
    }

    internal static XmlSerializer GetSerializer(Type type)
    {
        XmlSerializer serializer;
        if (!s_Serializers.TryGetValue(type, out serializer))
        {
            serializer = new XmlSerializer(type);
            s_Serializers[type] = serializer;
        }
        return serializer;
    }

    /// <summary>
    /// The name comes from an XmlRoot attribute, inherited ones included, with the type name as
    /// fallback; e.g. a class Quest without the attribute matches the element &lt;Quest&gt;.
    /// </summary>
    internal static string GetElementName(Type type)
    {
        object[] roots = type.GetCustomAttributes(typeof(XmlRootAttribute), true);
        if (roots.Length > 0 && !string.IsNullOrEmpty(((XmlRootAttribute)roots[0]).ElementName))
        {
            return ((XmlRootAttribute)roots[0]).ElementName;
        }
        return type.Name;
    }

    public static T ParseXmlString<T>(string xml)
    {
        XMLReader reader = new XMLReader();
        reader.ParseXMLSynchronous(xml, new[] { typeof(T) });
        // Returns the first result that is a T, or default(T) when the text was empty or nothing
        // matched.
        foreach (object result in reader.GetResults())
        {
            if (result is T)
            {
                return (T)result;
            }
        }
        return default(T);
    }

    public void ParseXMLSynchronous(string xml, Type[] types)
    {
        // Cleared first so that an empty or null input leaves no results behind from the last
        // parse.
        _results.Clear();
        if (string.IsNullOrEmpty(xml) || types == null)
        {
            return;
        }

        XmlDocument document = new XmlDocument();
        // Malformed text throws XmlException from here; nothing is caught.
        document.LoadXml(xml);
        XmlElement root = document.DocumentElement;
        if (root == null)
        {
            return;
        }

        // A matching root wins, so its children are never scanned even if they also match.
        Type rootType = FindType(root.Name, types);
        if (rootType != null)
        {
            _results.Add(Deserialize(root, rootType));
            return;
        }

        // E.g. <Objects><A/><B/></Objects> with types A and B gives two results; text, comments
        // and unmatched elements are skipped.
        foreach (XmlNode child in root.ChildNodes)
        {
            XmlElement element = child as XmlElement;
            if (element == null)
            {
                continue;
            }

            Type type = FindType(element.Name, types);
            if (type != null)
            {
                _results.Add(Deserialize(element, type));
            }
        }
    }

    public IList<object> GetResults()
    {
        // The live list itself: the next parse on this reader clears and refills it.
        return _results;
    }

    static Type FindType(string elementName, Type[] types)
    {
        foreach (Type type in types)
        {
            // First match in array order wins; null entries are passed over.
            if (type != null && GetElementName(type) == elementName)
            {
                return type;
            }
        }
        return null;
    }

    static object Deserialize(XmlElement element, Type type)
    {
        XmlSerializer serializer = GetSerializer(type);
        using (XmlNodeReader reader = new XmlNodeReader(element))
        {
            return serializer.Deserialize(reader);
        }
    }
}
