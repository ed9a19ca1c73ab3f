/*
 * Hands over the payment migrations, which MigrationScripts.Read collects from this assembly under
 * the name "LanvaVan.Payment".
 */
using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Payment.Lib
{
    /// <summary> Die Migrationen des Zahlungsverkehrs. </summary>
    public class PluginMigrationScriptsPayment : Plugin, IPluginDatabaseMigrationScripts
    {
        public IEnumerable<Migration> GetMigrations()
        {
            return MigrationScripts.Read(typeof(PluginMigrationScriptsPayment).Assembly, "LanvaVan.Payment");
        }
    }
}
