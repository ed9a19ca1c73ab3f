/*
 * Lazily yields one migration per embedded resource whose name ends in ".sql", sorted by full
 * resource name, taking date and number from the name and the script from the resource text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Liest die eingebetteten Migrationsskripte "Migrations/yyyy-MM-dd_Nummer_Name.sql" einer Assembly. </summary>
    public static class MigrationScripts
    {
        public static IEnumerable<Migration> Read(Assembly assembly, string solution)
        {
            foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".sql")).OrderBy(n => n))
            {
                // For "X.Migrations.yyyy-MM-dd_3_Init.sql" the extension is stripped, the last dot
                // segment "yyyy-MM-dd_3_Init" splits into date, "3" and "Init"; a name lacking
                // these parts makes ParseExact, int.Parse or the index throw during enumeration.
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
