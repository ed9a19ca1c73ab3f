/*
 * Keeps the known database connections in memory, some of them marked as savable, and writes the
 * savable ones and the active connection's name to user settings on Save. Init loads the stored
 * connections as savable. Open shows a connection dialog in a loop until the user cancels or a
 * database is brought up to date. The successful info then becomes the active one, which raises
 * ActiveChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Host.Properties;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Die Liste der Datenbankverbindungen; die speicherbaren und die zuletzt aktive stehen in den
    /// Benutzereinstellungen.
    /// </summary>
    public class PluginDbConnection : Plugin, IPluginDbConnection
    {
        private readonly List<DatabaseConnectionInfo> _infos = new List<DatabaseConnectionInfo>();
        /// <summary>
        /// A subset of _infos. Delete removes from both lists, so an info is never savable without
        /// also being listed.
        /// </summary>
        private readonly List<DatabaseConnectionInfo> _savable = new List<DatabaseConnectionInfo>();
        private DatabaseConnectionInfo _active;

        public event EventHandler ActiveChanged;

        [Requirement]
        public IPluginDatabaseCreation PluginDatabaseCreation { get; set; }

        public DatabaseConnectionInfo Active
        {
            get => _active;
            set
            {
                // Raised on every assignment, even when the value does not change.
                _active = value;
                ActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public DatabaseConnectionInfo Default { get; set; }

        public override void Init()
        {
            foreach (var info in Settings.Default.DatabaseConnections ?? new List<DatabaseConnectionInfo>())
            {
                Add(info, true);
            }
        }

        public void Add(DatabaseConnectionInfo info, bool savable)
        {
            Condition.ArgumentIsNotNull(info, nameof(info));
            // Removing equal entries first keeps each connection listed once and replaces the old
            // object with the new one. Re-adding with savable false also drops the savable mark.
            Delete(info);
            _infos.Add(info);
            if (savable)
            {
                _savable.Add(info);
            }
        }

        public bool Contains(DatabaseConnectionInfo info)
        {
            return _infos.Any(i => i.Equals(info));
        }

        public void Delete(DatabaseConnectionInfo info)
        {
            _infos.RemoveAll(i => i.Equals(info));
            _savable.RemoveAll(i => i.Equals(info));
        }

        public List<DatabaseConnectionInfo> GetInfos()
        {
            return _infos.ToList();
        }

        public void Save()
        {
            Settings.Default.DatabaseConnections = _savable.ToList();
            // A null active connection keeps the previously stored name.
            Settings.Default.ActiveDatabaseConnection = _active?.Name ?? Settings.Default.ActiveDatabaseConnection;
            Settings.Default.Save();
        }

        /// <summary>
        /// Fragt die Verbindung ab, vorbelegt mit der zuletzt aktiven, bringt die Datenbank auf den
        /// neuesten Stand und macht sie zur aktiven.
        /// </summary>
        /// <returns> Ob eine Datenbank geöffnet wurde. </returns>
        public bool Open()
        {
            using (var dialog = new DialogDatabaseConnectionInfo { Text = "Datenbankverbindung konfigurieren" })
            {
                // Pre-fills the dialog with the connection whose name was stored as active, else
                // with the first one. With an empty list, the dialog starts blank.
                var last = _infos.FirstOrDefault(i => i.Name == Settings.Default.ActiveDatabaseConnection) ?? _infos.FirstOrDefault();
                if (last != null)
                {
                    dialog.SetValues(last);
                }

                // A failed CreateDatabase shows the dialog again; only a result other than OK ends
                // the loop and returns false.
                while (dialog.ShowDialog() == DialogResult.OK)
                {
                    var info = dialog.GetValues();
                    // The credentials entered in the dialog are also passed as the backend
                    // credentials.
                    if (PluginDatabaseCreation.CreateDatabase(info, info.UserName, info.Password))
                    {
                        Add(info, true);
                        Active = info;
                        Save();
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
