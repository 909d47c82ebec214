// Stand-in for Polenter.Serialization.SharpSerializer, which no package registry here serves.
// It writes an object's public read/write properties and the items of its lists, each node with
// its type, as XML (the default) or in a binary form of the same tree, and Deserialize builds new
// instances from that. Input it did not write makes it throw.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Polenter.Serialization
{
    public class SharpSerializer
    {
        private static readonly byte[] BinaryMark = Encoding.ASCII.GetBytes("SharpSerializer.Binary1");

        /// <summary>A list's items go under this name, which no property can have.</summary>
        private const string ItemsName = "List.Items";

        private readonly bool binary;

        public SharpSerializer() : this(false)
        {
        }

        public SharpSerializer(bool binarySerialization)
        {
            binary = binarySerialization;
            RootName = "Root";
        }

        public string RootName { get; set; }

        public void Serialize(object data, string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                Serialize(data, stream);
        }

        public void Serialize(object data, Stream stream)
        {
            XElement root = Write(RootName, data);
            if (!binary)
            {
                root.Save(stream);
                return;
            }
            BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(BinaryMark);
            WriteBinary(writer, root);
            writer.Flush();
        }

        public object Deserialize(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
                return Deserialize(stream);
        }

        public object Deserialize(Stream stream)
        {
            XElement root;
            if (binary)
            {
                BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
                if (!reader.ReadBytes(BinaryMark.Length).SequenceEqual(BinaryMark))
                    throw new InvalidDataException("The stream was not written by SharpSerializer in binary form.");
                root = ReadBinary(reader);
            }
            else
            {
                root = XElement.Load(stream);
            }
            if (root.Name.LocalName != RootName || root.Attribute("type") == null && root.Attribute("null") == null)
                throw new InvalidDataException("The data was not written by SharpSerializer.");
            return Read(root);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
        }

        private static XElement Write(string name, object value)
        {
            XElement node = new XElement(name);
            if (value == null)
            {
                node.Add(new XAttribute("null", true));
                return node;
            }
            Type type = value.GetType();
            node.Add(new XAttribute("type", type.AssemblyQualifiedName));
            if (IsSimple(type))
            {
                node.Add(new XAttribute("value", TypeDescriptor.GetConverter(type).ConvertToInvariantString(value)));
                return node;
            }
            foreach (PropertyInfo property in Properties(type))
                node.Add(Write(property.Name, property.GetValue(value, null)));
            IList list = value as IList;
            if (list != null)
                node.Add(new XElement(ItemsName, list.Cast<object>().Select(item => Write("Item", item))));
            return node;
        }

        private static object Read(XElement node)
        {
            if (node.Attribute("null") != null)
                return null;
            Type type = Type.GetType((string)node.Attribute("type"), true);
            if (IsSimple(type))
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString((string)node.Attribute("value"));
            object value = Activator.CreateInstance(type);
            foreach (PropertyInfo property in Properties(type))
            {
                XElement child = node.Element(property.Name);
                if (child != null)
                    property.SetValue(value, Read(child), null);
            }
            XElement items = node.Element(ItemsName);
            if (items != null)
                foreach (XElement item in items.Elements())
                    ((IList)value).Add(Read(item));
            return value;
        }

        private static PropertyInfo[] Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .ToArray();
        }

        private static void WriteBinary(BinaryWriter writer, XElement node)
        {
            writer.Write(node.Name.LocalName);
            writer.Write(node.Attributes().Count());
            foreach (XAttribute attribute in node.Attributes())
            {
                writer.Write(attribute.Name.LocalName);
                writer.Write(attribute.Value);
            }
            writer.Write(node.Elements().Count());
            foreach (XElement child in node.Elements())
                WriteBinary(writer, child);
        }

        private static XElement ReadBinary(BinaryReader reader)
        {
            XElement node = new XElement(reader.ReadString());
            int attributes = reader.ReadInt32();
            for (int i = 0; i < attributes; i++)
                node.Add(new XAttribute(reader.ReadString(), reader.ReadString()));
            int children = reader.ReadInt32();
            for (int i = 0; i < children; i++)
                node.Add(ReadBinary(reader));
            return node;
        }
    }
}
