/*
 * Serializes the appended objects to a stream or file as indented UTF-8 XML, reusing XMLReader's
 * serializer cache keyed by each object's runtime type. Exactly one object becomes the root; any
 * other count is wrapped so the output stays one well-formed document that XMLReader can read
 * back.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Writes objects as XML with XmlSerializer: one object is the document's root, several go under an &lt;Objects&gt; element.
/// </summary>
public class XMLWriter
{
    const string k_WrapperElement = "Objects";

    readonly List<object> _objects = new List<object>();

    public void Append(object value)
    {
        if (value != null)
        {
            _objects.Add(value);
        }
    }

    public void Write(Stream stream)
    {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.Encoding = new UTF8Encoding(false);
        // The caller's stream stays open after the writer is disposed; WriteAbsolute closes its
        // own.
        settings.CloseOutput = false;

        XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
        // An empty prefix mapping stops XmlSerializer from adding its default xsi and xsd
        // namespace declarations.
        namespaces.Add(string.Empty, string.Empty);

        using (XmlWriter writer = XmlWriter.Create(stream, settings))
        {
            // Zero objects also wrap, writing an empty Objects element.
            bool wrap = _objects.Count != 1;
            if (wrap)
            {
                writer.WriteStartElement(k_WrapperElement);
            }

            foreach (object value in _objects)
            {
                XMLReader.GetSerializer(value.GetType()).Serialize(writer, value, namespaces);
            }

            if (wrap)
            {
                writer.WriteEndElement();
            }
        }
        stream.Flush();
    }

    public void WriteAbsolute(string path)
    {
        // FileMode.Create replaces any existing file.
        using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
        {
            Write(stream);
        }
    }
}
