/*
 * Plugin contract whose Print overloads take a template as a file path or a byte array, each with
 * a string-to-string mapping.
 */
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginServicePrintLabel : IPlugin
    {
        void Print(string path, IDictionary<string, string> mapping);

        void Print(byte[] file, IDictionary<string, string> mapping);
    }
}
