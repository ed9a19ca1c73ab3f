/*
 * Supplies the database migrations of the booking model, read by MigrationScripts.Read from this
 * plugin's own assembly with the key "LanvaVan.Base".
 */
using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die Migrationen des Buchungsmodells. </summary>
    public class PluginMigrationScriptsBase : Plugin, IPluginDatabaseMigrationScripts
    {
        public IEnumerable<Migration> GetMigrations()
        {
            return MigrationScripts.Read(typeof(PluginMigrationScriptsBase).Assembly, "LanvaVan.Base");
        }
    }
}
