/*
 * Keeps named groups of string key/value details and persists them through IXmlSerializable as
 * Setting elements. WriteXml and ReadXml mirror each other: each group becomes a Setting holding a
 * Name element, and the group's details are SettingDetail elements nested inside that Name
 * element, with DetailName and DetailValue attributes. GetSettingsAsIntValues and Set convert a
 * group to and from integers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanvaVan.MelnoFen.Lib
{
    public class SettingsDictionaryStringDictionaryStringString : IXmlSerializable
    {
        /// <summary>
        /// The indexer setter stores the caller's dictionary object itself, so later changes the
        /// caller makes to it show up here.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _settings = new Dictionary<string, Dictionary<string, string>>();

        public Dictionary<string, string> this[string name]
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

        public Dictionary<string, int> GetSettingsAsIntValues(string name)
        {
            // Each value goes through GetValueAsInt, so text that does not parse becomes 0, e.g.
            // {"w":"12","h":"x"} gives {"w":12,"h":0}.
            return _settings[name].ToDictionary(kvp => kvp.Key, kvp => GetValueAsInt(kvp.Value));
        }

        public void Set(string name, Dictionary<string, int> settings)
        {
            // Values are written with the invariant culture, e.g. -3 becomes "-3", and the new
            // dictionary replaces any existing group of that name.
            _settings[name] = settings.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString(CultureInfo.InvariantCulture));
        }

        private int GetValueAsInt(string stringValue)
        {
            int v;
            if (!int.TryParse(stringValue, out v))
                return 0;
            return v;
        }

        public void ReadXml(XmlReader reader)
        {
            // Loads the whole wrapper element. A missing Name element or attribute ends in a
            // NullReferenceException, and a repeated DetailName within one group makes
            // ToDictionary throw.
            var elements = XDocument.Load(reader).Root.Elements("Setting");
            foreach (var xElement in elements)
            {
                var xElementName = xElement.Element("Name");
                // Value joins all descendant text, but SettingDetail children carry only
                // attributes, so this yields just the name text.
                var key = xElementName.Value;
                var value = xElementName.Elements("SettingDetail")
                    .ToDictionary(xElementDetail => xElementDetail.Attribute("DetailName").Value, xElementDetail => xElementDetail.Attribute("DetailValue").Value);
                _settings[key] = value;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var kvp in _settings)
            {
                var xElementSetting = new XElement("Setting");
                var xElementName = new XElement("Name", kvp.Key);
                xElementSetting.Add(xElementName);
                foreach (var kvpSet in kvp.Value)
                {
                    var xElementSettingDetail = new XElement("SettingDetail");
                    xElementSettingDetail.Add(new XAttribute("DetailName", kvpSet.Key));
                    xElementSettingDetail.Add(new XAttribute("DetailValue", kvpSet.Value));
                    xElementName.Add(xElementSettingDetail);
                }
                xElementSetting.WriteTo(writer);
            }        
        }

        public bool ExistsSetting(string name)
        {
            return _settings.ContainsKey(name);
        }

        public void RemoveSetting(string name)
        {
            if (_settings.ContainsKey(name))
                _settings.Remove(name);
        }

        public void RemoveAllSettings(string keyStartsWidth)
        {
            // Removes one matching key per pass and rescans each time, e.g. prefix "A" on A1, A2,
            // B removes A2, then A1, and keeps B. An empty prefix removes every group.
            while (_settings.Any(kvp => kvp.Key.StartsWith(keyStartsWidth)))
            {
                var lastMatch = _settings.Last(kvp => kvp.Key.StartsWith(keyStartsWidth));
                _settings.Remove(lastMatch.Key);
            }
        }
    }
}
