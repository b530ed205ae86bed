/*
 * WriteXml writes the entries inside an enclosing element that XmlSerializer writes itself, while
 * ReadXml reads that element's start and end too. Both go through static serializers built once
 * for each key and value type.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Utilities.DataStructures
{
    /// <summary>
    /// A dictionary that XmlSerializer can write and read: one item element per entry, holding a
    /// key and a value element. An object value is written with its xsi:type, so a DateTime comes
    /// back a DateTime.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Static fields of a generic class exist once per pair of type arguments, so each closed
        /// dictionary type builds its two serializers once.
        /// </summary>
        private static readonly XmlSerializer KeySerializer = new XmlSerializer(typeof(TKey));
        private static readonly XmlSerializer ValueSerializer = new XmlSerializer(typeof(TValue));

        public XmlSchema GetSchema()
        {
            // IXmlSerializable expects null here, as no schema is provided.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // IsEmptyElement must be read before ReadStartElement moves past the element; an empty
            // one has no end element, so returning early skips the ReadEndElement below.
            var isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            // MoveToContent skips whitespace, and the loop stops at the enclosing element's end
            // tag.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)KeySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)ValueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // The indexer makes a repeated key keep its last value instead of throwing as Add
                // would.
                this[key] = value;
            }
            // Consumes the enclosing end tag, so the reader stands at the next sibling for the
            // calling serializer.
            reader.ReadEndElement();
        }

        /// <summary>
        /// No enclosing element is written here, since XmlSerializer writes it around this output.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                KeySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                ValueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
