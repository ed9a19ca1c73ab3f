/*
 * Stores string settings by name and writes them as XML through IXmlSerializable, one Setting
 * element per entry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    public class SettingDictionaryStringString : IXmlSerializable
        {
        public string this[string name]
            {
            // Reading a missing name throws KeyNotFoundException, while setting a name adds or
            // overwrites it.
            get { return _settings[name]; }
            set { _settings[name] = value; }
            }

        public XmlSchema GetSchema()
            {
            // ReSharper disable once ExpressionIsAlwaysNull
            return null;
            }

        public void ReadXml(XmlReader reader)
            {
            // Each Setting element's Name attribute becomes the key. The value comes from the
            // Value child when the element has child elements, otherwise from the element's own
            // text, so both forms load. A repeated name keeps the last value, and entries already
            // present are not cleared.
            XDocument doc = XDocument.Load(reader);
            foreach (XElement xElement in doc.Root.Elements("Setting"))
                {
                _settings[xElement.Attribute("Name").Value] = xElement.HasElements ? xElement.Element("Value").Value : xElement.Value;
                }
            }

        public void WriteXml(XmlWriter writer)
            {
            foreach (var pair in _settings)
                {
                // Always writes the Value child form, which ReadXml reads back.
                XElement xElement = new XElement("Setting");
                xElement.Add(new XAttribute("Name", pair.Key));
                xElement.Add(new XElement("Value", pair.Value));
                xElement.WriteTo(writer);
                }
            }

        public bool ExistsSetting(string name)
            {
            return _settings.ContainsKey(name);
            }

        public void AddSetting(string name, string setting)
            {
            // Throws ArgumentException when the name already exists, unlike the indexer setter.
            _settings.Add(name, setting);
            }

        public bool GetSettingsAsBoolean(string name)
            {
            // Returns false for a missing name or for text that bool.TryParse rejects; 'true' in
            // any letter case gives true.
            return _settings.ContainsKey(name) && bool.TryParse(_settings[name], out var value) && value;
            }

        public void RemoveSetting(string name)
            {
            // Removing a missing name does nothing.
            if (_settings.ContainsKey(name))
                {
                _settings.Remove(name);
                }
            }

        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        }
    }
