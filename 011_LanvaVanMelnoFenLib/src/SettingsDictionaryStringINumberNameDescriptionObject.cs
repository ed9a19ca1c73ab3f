/*
 * Keeps number/name/description objects under string keys and persists them through
 * IXmlSerializable. WriteXml emits one Setting element per entry carrying KeyName, Number, Name
 * and Description attributes. ReadXml rebuilds each entry from those attributes as a new
 * NumberNameDescriptionData, so objects of other types come back as that class. GetSettings and
 * RemoveAllSettings select entries by key prefix.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanvaVan.MelnoFen.Lib
{
    public class SettingsDictionaryStringINumberNameDescriptionObject : IXmlSerializable
    {
        private readonly Dictionary<string, INumberNameDescriptionObject> _settings = new Dictionary<string, INumberNameDescriptionObject>();

        public INumberNameDescriptionObject this[string name]
        {
            get { return _settings[name]; }
            set { _settings[name] = value; }
        }

        #region IXmlSerializable

        public XmlSchema GetSchema()
        {
            return null;
        }

        #endregion

        public IEnumerable<INumberNameDescriptionObject> GetSettings(string keyStartsWidth)
        {
            // This is a deferred query, so it reflects the dictionary at the time it is
            // enumerated. Changing the dictionary while enumerating throws
            // InvalidOperationException.
            return _settings.Where(s => s.Key.StartsWith(keyStartsWidth)).Select(s => s.Value);
        }

        public void ReadXml(XmlReader reader)
        {
            var elements = XDocument.Load(reader).Root.Elements("Setting");
            foreach (var xElement in elements)
            {
                // A missing attribute yields null here, so .Value throws NullReferenceException. A
                // repeated KeyName overwrites the earlier entry.
                var key = xElement.Attribute("KeyName").Value;
                var number = xElement.Attribute("Number").Value;
                var name = xElement.Attribute("Name").Value;
                var description = xElement.Attribute("Description").Value;
                _settings[key] = new NumberNameDescriptionData(number, name, description, false, false);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var kvp in _settings)
            {
                var xElement = new XElement("Setting");
                xElement.Add(new XAttribute("KeyName", kvp.Key));
                xElement.Add(new XAttribute("Number", kvp.Value.Number));
                xElement.Add(new XAttribute("Name", kvp.Value.Name));
                xElement.Add(new XAttribute("Description", kvp.Value.Description));
                xElement.WriteTo(writer);
            }
        }

        public bool ExistsSetting(string name)
        {
            return _settings.ContainsKey(name);
        }

        public void RemoveAllSettings(string keyStartsWidth)
        {
            while (_settings.Any(pair => pair.Key.StartsWith(keyStartsWidth)))
            {
                // One last match is removed per pass until none remain. An empty prefix clears
                // every entry.
                var lastMatch = _settings.Last(pair => pair.Key.StartsWith(keyStartsWidth));
                _settings.Remove(lastMatch.Key);
            }
        }

        public void RemoveSetting(string name)
        {
            if (_settings.ContainsKey(name))
                _settings.Remove(name);
        }
    }
}
