using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Migrationen des Programms: Benutzer, Berechtigungen und Einstellungen. </summary>
    public class PluginMigrationScripts : Plugin, IPluginDatabaseMigrationScripts
    {
        public IEnumerable<Migration> GetMigrations()
        {
            return MigrationScripts.Read(typeof(PluginMigrationScripts).Assembly, "LanvaVan.MelnoFen");
        }
    }
}
