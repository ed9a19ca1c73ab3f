/*
 * Plugin contract exporting XML, a StringDictionary, or a StringDictionary with a string list
 * against a template file; Handle returns a bool for a given template.
 */
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginOfficeExport : IPlugin
    {
        void Export(XmlDocument xml, FileInfo template);

        void Export(StringDictionary dictionary, FileInfo template);

        void Export(StringDictionary dictionary, System.Collections.Generic.List<string> list, FileInfo template);

        bool Handle(FileInfo template);
    }
}
