using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Documents.AdapterLanvaVan
{
    /// <summary> Die Migrationen der Belege und Ordner des Standard-Adapters. </summary>
    public class PluginMigrationScriptsAdapterLanvaVan : Plugin, IPluginDatabaseMigrationScripts
    {
        public IEnumerable<Migration> GetMigrations()
        {
            return MigrationScripts.Read(typeof(PluginMigrationScriptsAdapterLanvaVan).Assembly, "LanvaVan.Documents");
        }
    }
}
