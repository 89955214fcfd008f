/*
 * A dictionary that XmlSerializer can read and write. Each entry becomes an Item element holding a
 * Key element and a value element, each tagged with the assembly-qualified type name of its
 * content and written by an XmlSerializer for that runtime type. This way, keys and values of
 * derived types keep their type. A null value is written without a type attribute and read back as
 * default(VT).
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System;


[Serializable()]
[XmlRootAttribute("Dictionary")]
public class SerializableDictionary<KT, VT> : Dictionary<KT, VT>, IXmlSerializable
{
	#region ISerializable Members

	/// <summary>
	/// Lets binary formatters rebuild the dictionary through the Dictionary base class.
	/// </summary>
	public SerializableDictionary(SerializationInfo info, StreamingContext context) : 
		base(info, context) {}
	
	#endregion
	
	public SerializableDictionary() {}
	
	#region PublicMethods

	public XmlSchema GetSchema()
	{
	    // Null is the conventional return for IXmlSerializable.GetSchema.
	    return null;
	}

	public void ReadXml(XmlReader reader)
	{
	    bool wasEmpty = reader.IsEmptyElement;
	    reader.Read();
	    // An empty dictionary element has no children, so once the reader steps past it there is
	    // nothing left to read.
	    if (wasEmpty) {
	        return;
	    }

	    while (reader.NodeType != XmlNodeType.EndElement) {
	        if (reader.Name == "Item")
	        {
	            reader.Read();
	            KT key;
	            // Type.GetType resolves the assembly-qualified name written by WriteXml; an Item
	            // whose key type cannot be resolved adds no entry.
	            Type keyType = Type.GetType(reader.GetAttribute("type"));
	            if (keyType != null) {
	                reader.Read();
	                key = (KT) new XmlSerializer(keyType).Deserialize(reader);
	                reader.ReadEndElement();
	                
	                Type valueType = (reader.HasAttributes ? Type.GetType(reader.GetAttribute("type")) : null);
	                if (valueType != null) {
	                    reader.Read();
	                    this.Add(key, (VT) new XmlSerializer(valueType).Deserialize(reader));
	                    reader.ReadEndElement();
	                } else {
	                    this.Add(key, default(VT));
	                    reader.Skip();
	                }
	            }
	            reader.ReadEndElement();
	            reader.MoveToContent();
	        }
	    }
	    reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
	    for (int i = 0; i < this.Keys.Count; i++)
	    {
	        // Keys and the dictionary itself enumerate in the same order, so the i-th key belongs
	        // to the i-th pair.
	        KT key = this.Keys.ElementAt(i);
	        VT value;
	        KeyValuePair<KT, VT> keyValuePair = this.ElementAt(i);
	        value = keyValuePair.Value;

	        writer.WriteStartElement("Item");
	        writer.WriteStartElement("Key");
	        writer.WriteAttributeString("", "type", "", key.GetType().AssemblyQualifiedName);
	        new XmlSerializer(key.GetType()).Serialize(writer, key);
	        writer.WriteEndElement();
	        
	        writer.WriteStartElement("value");
	        if (value != null) {
	            writer.WriteAttributeString("", "type", "", value.GetType().AssemblyQualifiedName);
	            new XmlSerializer(value.GetType()).Serialize(writer, value);
	        }
	        writer.WriteEndElement();
	        writer.WriteEndElement();
	    }
	}
	#endregion
}
