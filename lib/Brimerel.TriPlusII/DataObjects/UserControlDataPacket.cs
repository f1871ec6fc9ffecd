using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Settings of one configuration page (tray configuration, syringe exchange...) as key/value
    /// items, exchanged with clients as XML or bytes.
    /// </summary>
    public class UserControlDataPacket
    {
        public UserControlDataPacket()
        {
            Items = new List<UserControlDataItem>();
        }

        public UserControlDataPacket(string name, string moduleAddress) : this()
        {
            Name = name;
            ModuleAddress = moduleAddress;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ModuleAddress { get; set; }

        public List<UserControlDataItem> Items { get; set; }

        /// <summary>
        /// Value of an item, null if the packet has none of that key.
        /// </summary>
        public string GetValue(string key)
        {
            UserControlDataItem item = Items.FirstOrDefault(i => i.Key == key);
            return item == null ? null : item.Value;
        }

        public void SetValue(string key, string value)
        {
            UserControlDataItem item = Items.FirstOrDefault(i => i.Key == key);
            if (item == null)
            {
                Items.Add(new UserControlDataItem { Key = key, Value = value });
            }
            else
            {
                item.Value = value;
            }
        }

        public XmlDocument ToXml()
        {
            XmlDocument document = new XmlDocument();
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(typeof(UserControlDataPacket)).Serialize(writer, this);
                document.LoadXml(writer.ToString());
            }
            return document;
        }

        public static UserControlDataPacket FromXml(XmlDocument document)
        {
            using (XmlNodeReader reader = new XmlNodeReader(document))
            {
                return (UserControlDataPacket)new XmlSerializer(typeof(UserControlDataPacket)).Deserialize(reader);
            }
        }

        public byte[] ToByteArray()
        {
            return Encoding.UTF8.GetBytes(ToXml().OuterXml);
        }

        public static UserControlDataPacket FromByteArray(byte[] value)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(Encoding.UTF8.GetString(value));
            return FromXml(document);
        }
    }

    public class UserControlDataItem
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
