/*
 * Collects the migrations that the plugins supply but that the migration table does not list, then
 * runs them in date and number order on a migration connection and reports progress for each step.
 * The pending list is read with the backend credentials before anything changes. When nothing is
 * pending, the method returns true at once. Any MySqlException is shown in a message box and
 * results in false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;
using MySql.Data.MySqlClient;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Bringt eine leere oder ältere Datenbank mit den Migrationen aller Plugins auf den neuesten
    /// Stand. Jede Migration läuft einmal; ausgeführte stehen in der Tabelle migration.
    /// </summary>
    public class PluginDatabaseCreation : Plugin, IPluginDatabaseCreation
    {
        /// <summary>
        /// The table is created on the migration connection before the first script, because
        /// GetPendingMigrations reads it only when SHOW TABLES finds it. The
        /// intermediate_can_accept column is not read back here.
        /// </summary>
        private const string _SQL_CREATE_MIGRATION =
            "CREATE TABLE IF NOT EXISTS migration (solution VARCHAR(100) NOT NULL, `date` DATETIME NOT NULL, number INT NOT NULL, intermediate_can_accept VARCHAR(5) NOT NULL) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";

        private const string _SQL_EXISTS_MIGRATION = "SHOW TABLES LIKE 'migration'";

        private const string _SQL_SELECT_MIGRATION = "SELECT solution, `date`, number FROM migration";

        public event EventHandler<ProgressEventArgs> CreationProgress;

        public bool CreateDatabase(DatabaseConnectionInfo connectionInfo, string backendUserName, string backendPassword)
        {
            // A new info is built from connectionInfo with the given user name and password;
            // connectionInfo itself is later used only for its database name.
            var backend = new DatabaseConnectionInfo(connectionInfo) { UserName = backendUserName, Password = backendPassword };
            try
            {
                var pending = GetPendingMigrations(backend);
                if (pending.Count == 0)
                {
                    return true;
                }

                // Die Rechte werden geprüft; fehlen sie, wird nach einem Administrator gefragt.
                using (var connection = MySqlUtil.CreateMigrationConnection(backend))
                {
                    // A null connection makes the method return false without running any
                    // migration.
                    if (connection == null)
                    {
                        return false;
                    }

                    connection.Open();
                    new MySqlCommand(_SQL_CREATE_MIGRATION, connection).ExecuteNonQuery();
                    for (var i = 0; i < pending.Count; i++)
                    {
                        var migration = pending[i];
                        // Progress is reported before each script with the total, the zero-based
                        // index and a label. For example, three pending migrations report indexes
                        // 0, 1 and 2, and then 3 of 3 after the loop.
                        CreationProgress?.Invoke(this, new ProgressEventArgs(pending.Count, i, migration.Solution + " " + migration.Date.ToShortDateString() + " " + migration.Number));
                        new MySqlScript(connection, MySqlUtil.CustomizeScript(migration.Script, connectionInfo.DataBase)).Execute();
                        // Migrations with Save false still run, but they are not recorded in the
                        // migration table, so they are not among the done entries read on the next
                        // call.
                        if (migration.Save)
                        {
                            MySqlUtil.CreateInsertMigrationEntryCommand(connection, migration).ExecuteNonQuery();
                        }
                    }
                    CreationProgress?.Invoke(this, new ProgressEventArgs(pending.Count, pending.Count));
                }
                return true;
            }
            catch (MySqlException exception)
            {
                MessageBoxEx.Show(exception.Message, Lib.Properties.Resources.MessageCaptionDatabaseConnectionFailure, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary> Die noch nicht ausgeführten Migrationen in der Reihenfolge von Datum und Nummer. </summary>
        private List<Migration> GetPendingMigrations(DatabaseConnectionInfo connectionInfo)
        {
            var done = new List<Migration>();
            using (var connection = MySqlUtil.CreateConnection(connectionInfo))
            {
                connection.Open();
                // ExecuteScalar returns null when SHOW TABLES finds no row, so on an empty
                // database every supplied migration is pending.
                if (new MySqlCommand(_SQL_EXISTS_MIGRATION, connection).ExecuteScalar() != null)
                {
                    using (var reader = new MySqlCommand(_SQL_SELECT_MIGRATION, connection).ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            done.Add(new Migration { Solution = reader.GetString(0), Date = reader.GetDateTime(1), Number = reader.GetInt32(2) });
                        }
                    }
                }
            }

            // A migration counts as done when its Match accepts any entry read. Sorting by date
            // and then number sets the run order across all plugins.
            return Kernel.GetPlugins<IPluginDatabaseMigrationScripts>()
                         .SelectMany(p => p.GetMigrations())
                         .Where(m => !done.Any(m.Match))
                         .OrderBy(m => m.Date).ThenBy(m => m.Number)
                         .ToList();
        }
    }
}
