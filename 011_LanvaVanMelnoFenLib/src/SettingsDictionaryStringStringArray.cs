/*
 * Keeps string arrays under names and persists them through IXmlSerializable. Each array becomes a
 * Setting element with a Name attribute and one SettingDetail child element per item, whose text
 * is that item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanvaVan.MelnoFen.Lib
{
    public class SettingsDictionaryStringStringArray : IXmlSerializable
    {
        private readonly Dictionary<string, string[]> _settings = new Dictionary<string, string[]>();

        public string[] this[string name]
        {
            get { return _settings[name]; }
            // The setter adds or replaces, while the getter throws KeyNotFoundException for an
            // unknown name.
            set { _settings[name] = value; }
        }

        #region IXmlSerializable

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            var elements = XDocument.Load(reader).Root.Elements("Setting");
            foreach (var xElement in elements)
            {
                var xElementName = xElement.Attribute("Name");
                var key = xElementName.Value;
                // A Setting with no SettingDetail children reads back as an empty array. A null
                // item is written as an empty element and so returns as an empty string.
                var value = xElement.Elements("SettingDetail").Select(x => x.Value).ToArray();
                _settings[key] = value;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var kvp in _settings)
            {
                var xElement = new XElement("Setting");
                xElement.Add(new XAttribute("Name", kvp.Key));
                foreach (var kvpDetail in kvp.Value)
                {
                    xElement.Add(new XElement("SettingDetail", kvpDetail));
                }
                xElement.WriteTo(writer);
            }
        }

        #endregion

        /// <summary>
        /// Only forwards to ExistsSetting.
        /// </summary>
        [System.Obsolete()]
        public bool KnowsForm(string name)
        {
            return ExistsSetting(name);
        }

        public bool ExistsSetting(string name)
        {
            return _settings.ContainsKey(name);
        }

        public void AddSetting(string name, string[] settings)
        {
            // Unlike the indexer setter, which replaces, Add throws ArgumentException when the
            // name already exists.
            _settings.Add(name, settings);
        }

        public void RemoveSetting(string name)
        {
            if (_settings.ContainsKey(name))
                _settings.Remove(name);
        }
    }
}
