using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Xml;

namespace ElveTec.Serialization
{
    /// <summary>
    /// Base of the classes that save their CESSName fields as an XML document.
    /// </summary>
    public abstract class CESSBase
    {
        private static ColorConverter _ColorConverter = new ColorConverter();

        public CESSBase()
        {
        }

        /// <summary>
        /// Writes the object to a file, the root element named by the class's CESSBaseName.
        /// </summary>
        /// <param name="FileName">File to write.</param>
        public void Save(string FileName)
        {
            XmlDocument Doc = new XmlDocument();
            CESSBaseNameAttribute BaseName = (CESSBaseNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(CESSBaseNameAttribute));
            Doc.AppendChild(ToXMLNode(Doc, BaseName.Name, this));
            Doc.Save(FileName);
        }

        // Writes a value as an element: its CESSName fields, its items or its text.
        private static XmlNode ToXMLNode(XmlDocument Doc, string Name, object Value)
        {
            XmlNode Node = Doc.CreateElement(Name);
            if (Value == null) { return Node; }

            if (Value is Color)
            {
                Node.InnerText = _ColorConverter.ConvertToString(Value);
            }
            else if (Attribute.IsDefined(Value.GetType(), typeof(CESSSerializableAttribute)))
            {
                foreach (FieldInfo Field in Value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    CESSNameAttribute FieldName = (CESSNameAttribute)Attribute.GetCustomAttribute(Field, typeof(CESSNameAttribute));
                    if (FieldName != null) { Node.AppendChild(ToXMLNode(Doc, FieldName.Name, Field.GetValue(Value))); }
                }
            }
            else if (Value is IEnumerable && !(Value is string))
            {
                foreach (object Item in (IEnumerable)Value)
                {
                    Node.AppendChild(ToXMLNode(Doc, Item.GetType().Name, Item));
                }
            }
            else if (Value.ToString().Length > 0)
            {
                // An empty text node would be written as a line break and indent.
                Node.InnerText = Value.ToString();
            }
            return Node;
        }
    }
}
