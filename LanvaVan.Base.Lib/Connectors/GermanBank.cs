/*
 * Looks up BIC and bank name for a German bank code in a directory that is read once, on first
 * use, from an embedded CSV resource.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LanvaVan.Connectors.Lib
{
    /// <summary> Das Bankverzeichnis: BIC und Name je Bankleitzahl, aus der mitgelieferten Datei GermanBanks.csv ("Bankleitzahl;BIC;Name"). </summary>
    public static class GermanBank
    {
        private static readonly Lazy<Dictionary<string, string[]>> _Banks = new Lazy<Dictionary<string, string[]>>(Read);

        /// <summary> Die BIC zur Bankleitzahl oder null. </summary>
        public static string GetBicByBankCodeNumber(string bankCodeNumber)
        {
            return Find(bankCodeNumber)?[1];
        }

        internal static string GetNameByBankCodeNumber(string bankCodeNumber)
        {
            return Find(bankCodeNumber)?[2];
        }

        private static string[] Find(string bankCodeNumber)
        {
            // Spaces are removed before the lookup, so "123 456 78" finds "12345678"; null or
            // unknown codes give null.
            return bankCodeNumber != null && _Banks.Value.TryGetValue(bankCodeNumber.Replace(" ", string.Empty), out var bank) ? bank : null;
        }

        private static Dictionary<string, string[]> Read()
        {
            using (var reader = new StreamReader(typeof(GermanBank).Assembly.GetManifestResourceStream("Connectors.GermanBanks.csv")))
            {
                // Trimming drops a trailing carriage return, lines without exactly three fields
                // are skipped, and a bank code listed twice makes ToDictionary throw.
                return reader.ReadToEnd().Split('\n').Select(l => l.Trim().Split(';')).Where(f => f.Length == 3).ToDictionary(f => f[0], f => f);
            }
        }
    }
}
