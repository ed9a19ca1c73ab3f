using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Die Migrationen des Programms: die eingebetteten Skripte "Migrations/yyyy-MM-dd_Nummer_Name.sql".
    /// </summary>
    public class PluginMigrationScripts : Plugin, IPluginDatabaseMigrationScripts
    {
        public const string SOLUTION = "LanvaVan.MelnoFen";

        public IEnumerable<Migration> GetMigrations()
        {
            return GetMigrations(typeof(PluginMigrationScripts).Assembly, SOLUTION);
        }

        /// <summary> Liest die eingebetteten Skripte einer Assembly, deren Namen mit Datum und Nummer beginnen. </summary>
        public static IEnumerable<Migration> GetMigrations(System.Reflection.Assembly assembly, string solution)
        {
            foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".sql")).OrderBy(n => n))
            {
                var parts = Path.GetFileNameWithoutExtension(resource).Split('.').Last().Split('_');
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                {
                    yield return new Migration
                    {
                        Solution = solution,
                        Date = DateTime.ParseExact(parts[0], "yyyy-MM-dd", CultureInfo.InvariantCulture),
                        Number = int.Parse(parts[1]),
                        Script = reader.ReadToEnd()
                    };
                }
            }
        }
    }
}
