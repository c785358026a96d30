/*
 * Keeps a table from Windows Forms Keys values to terrain strings on top of Hashtable, and reads
 * and writes it as XML. Save writes a root element, then a Version block with the major and sub
 * version constants, then one DataNode per entry. Each DataNode holds a Key child with the enum
 * name and a Terrain child with the string. Load reads that layout back, skips the version
 * numbers, and adds each pair through the typed Add.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.IO;
namespace TelroVik.UI.Controls
{
    public class AccelerateKeyForTerrain : Hashtable
    {
        private const int majorVersion = 1;
        private const int subVersion = 0;
        /// <summary>
        /// 加载一个地形的信息
        /// </summary>
        public void Load(string file)
        {
            // A missing file is not an error; the table is left as it was.
            if (File.Exists(file) == false)
                return;

            using (XmlReader reader = XmlReader.Create(file))
            {
                reader.ReadStartElement();
                if (reader.Name == "Version")
                {
                    reader.ReadStartElement();
                    if (reader.Name == "MajorVersion")
                        reader.ReadElementContentAsInt();
                    if (reader.Name == "SubVersion")
                        reader.ReadElementContentAsInt();
                    reader.ReadEndElement();
                }
                // Entries are read until the reader reaches the root's end tag, which is not a
                // start element.
                while ((!reader.EOF) && (reader.IsStartElement()))
                {

                    // Children are read by position, not by name, so each DataNode must hold Key
                    // before Terrain.
                    reader.ReadStartElement();
                    string str1 = reader.ReadElementContentAsString();
                    string str2 = reader.ReadElementContentAsString();
                    reader.ReadEndElement();

                    Keys key = (Keys)Enum.Parse(typeof(Keys), str1);
                    // Load never clears the table, and Hashtable.Add throws on a key already
                    // present. Loading into a filled table, or reading a file with a repeated key,
                    // therefore fails at that entry.
                    Add(key, (String)str2);
                }
            }
        }
        public void Save(string file)
        {
            using (XmlWriter w = XmlWriter.Create(file))
            {
                w.WriteStartElement("AccelerateKeyForTerrain");
                w.WriteStartElement("Version");
                w.WriteStartElement("MajorVersion");
                w.WriteValue(majorVersion);
                w.WriteEndElement();
                w.WriteStartElement("SubVersion");
                w.WriteValue(subVersion);
                w.WriteEndElement();
                w.WriteEndElement();

                // Keys here is the Hashtable's key collection, and each key is cast back to the
                // enum.
                foreach (Keys key in Keys)
                {
                    w.WriteStartElement("DataNode");
                    {
                        w.WriteStartElement("Key");
                        w.WriteValue(Enum.GetName(typeof(Keys), key));
                        w.WriteEndElement();

                        w.WriteStartElement("Terrain");
                        w.WriteValue(this[key]);
                        w.WriteEndElement();
                        
                    }
                    w.WriteEndElement();
                }
                w.Close();
            }
        }
        public void Add(Keys key,String value)
        {
            base.Add(key,value);
        }
        public  void Remove(Keys key)
        {
            base.Remove(key);
        }
        public  String this[Keys key]
        {
            get{return (string)base[key];}
            set { base[key] = value; }
        }
        /// <summary>
        /// 查找一个键 看看是否存在
        /// </summary>
        /// <returns>已经有的地形的标识，如果没有的话返回空</returns>
        public String Find(Keys key)
        {
            // The indexer yields null for an absent key, but Find returns String.Empty instead.
            if(ContainsKey(key))
                return this[key];
            return String.Empty;
        }
    }
}
