// Stand-in for Subsembly's bank list and forms namespaces (not served), written from their callers in
// part 008: the bank list file is read line by line as "Bankleitzahl;BIC;Name".
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Subsembly.FinTS.Banks
{
    public class FinBanksFile
    {
        private readonly Dictionary<string, string[]> _banks = new Dictionary<string, string[]>();

        public void Load(string path)
        {
            foreach (var fields in File.ReadAllLines(path).Select(l => l.Split(';')).Where(f => f.Length >= 3))
            {
                _banks[fields[0]] = fields;
            }
        }
    }
}

namespace Subsembly.FinTS.Forms
{
    // 008 imports this namespace; nothing in it is used.
    internal static class Forms
    {
    }
}
