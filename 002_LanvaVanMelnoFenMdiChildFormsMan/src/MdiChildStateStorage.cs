/*
 * Maps a form name to whether that form should be shown as an MDI child, and lets the settings
 * system persist the map as XML. Each entry is written as a Form element with Name and
 * ShowAsMdiChild attributes; reading adds or overwrites entries from those elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LanvaVan.MelnoFen.MdiChildFormsManagement {
  public sealed class MdiChildStateStorage : IXmlSerializable {

    readonly Dictionary<string, bool> _storage = new Dictionary<string, bool>();

    public bool this[string name] {
      // Throws KeyNotFoundException for an unknown name, so check KnowsForm first.
      get { return _storage[name]; }
      set { _storage[name] = value; }
    }

    public XmlSchema GetSchema() {
      return null;
    }

    public void ReadXml(XmlReader reader) {
      var xDocument = XDocument.Load(reader);
      foreach (XElement row in xDocument.Root.Elements("Form")) {
        var name = row.Attribute("Name").Value;
        // Boolean.Parse takes True or False in any letter case and throws on any other text.
        _storage[name] = Boolean.Parse(row.Attribute("ShowAsMdiChild").Value);
      }
    }

    public void WriteXml(XmlWriter writer) {
      foreach (KeyValuePair<string, bool> value in _storage) {
        var element = new XElement("Form");
        element.Add(new XAttribute("Name", value.Key));
        element.Add(new XAttribute("ShowAsMdiChild", value.Value));
        element.WriteTo(writer);
      }
    }

    public bool KnowsForm(string name) {
      return _storage.ContainsKey(name);
    }
  }
}
