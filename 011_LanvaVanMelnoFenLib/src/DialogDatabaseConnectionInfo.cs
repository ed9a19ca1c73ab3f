/*
 * Presents a configuration dialog for a database connection by hosting a
 * ControlDatabaseConnectionInfo in the base dialog's content panel and passing every property,
 * value exchange and change event through to it. Edits in the inner control raise its Changed
 * event, which re-runs the accept check, so the dialog can only be accepted while a setting name
 * is present and the inner control reports an existing database.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class DialogDatabaseConnectionInfo : FormDialog
    {
        private System.ComponentModel.IContainer components;

        public DialogDatabaseConnectionInfo()
        {
            // This must run first, because every property, method and event accessor below
            // dereferences _controlDatabaseConnectionInfo, which is null until it is created here.
            InitializeComponent();
        }

        private ControlDatabaseConnectionInfo _controlDatabaseConnectionInfo;
        /// <summary>
        /// Tritt auf, wenn während der Bearbeitung die Datenbankverbindungsinfo geändert wird.
        /// </summary>
        public event EventHandler Changed
        {
            // Handlers are attached directly to the inner control, so this dialog keeps no handler
            // list of its own, and the sender subscribers receive is whatever the inner control
            // passes.
            add
            {
                _controlDatabaseConnectionInfo.Changed += value;
            }
            remove
            {
                _controlDatabaseConnectionInfo.Changed -= value;
            }
        }

        /// <summary>
        /// Gets or sets the database name
        /// </summary>
        public string Database
        {
            get
            {
                return  _controlDatabaseConnectionInfo.Database;
            }
            set
            {
                _controlDatabaseConnectionInfo.Database = value;
            }
        }

        /// <summary>
        /// Gets or sets the host name 
        /// </summary>
        public string Host
        {
            get
            {
                return  _controlDatabaseConnectionInfo.Host;
            }
            set
            {
                _controlDatabaseConnectionInfo.Host = value;
            }
        }

        /// <summary>
        /// Gets or sets teh password
        /// </summary>
        public string Password
        {
            get
            {
                return _controlDatabaseConnectionInfo.Password;
            }
            set 
            {
                _controlDatabaseConnectionInfo.Password = value;
            }
        }

        /// <summary>
        /// Gets or sets the port
        /// </summary>
        public UInt16? Port
        {
            get
            {
                return _controlDatabaseConnectionInfo.Port;
            }
            set 
            {
                _controlDatabaseConnectionInfo.Port = value;
            }
        }

        /// <summary>
        /// Die Einstellung, die gelesen oder geändert werden soll
        /// </summary>
        public string SettingName
        {
            get
            {
                return _controlDatabaseConnectionInfo.SettingName;
            }
            set 
            {
                _controlDatabaseConnectionInfo.SettingName = value;
            }
        }

        /// <summary>
        /// Gets or sets the user name
        /// </summary>
        public string UserName
        {
            get
            {
                return _controlDatabaseConnectionInfo.UserName;
            }
            set 
            {
                _controlDatabaseConnectionInfo.UserName = value;
            }
        }

        protected override void UpdateCanAccept()
        {
            // The check short-circuits, so with SettingName "" the dialog is refused without
            // calling IsExistingDatabase; with SettingName "Main" the result depends only on
            // IsExistingDatabase.
            if (string.IsNullOrEmpty(SettingName) || !_controlDatabaseConnectionInfo.IsExistingDatabase())
                CanNotAccept(string.Empty);
            else
                CanAccept(string.Empty);
        }

        /// <summary>
        /// This is wired in InitializeComponent, so the accept state is re-evaluated after each
        /// change the inner control reports.
        /// </summary>
        private void _controlDatabaseConnectionInfo_Changed(object sender, EventArgs e)
        {
            UpdateCanAccept();
        }

        /// <summary>
        /// Gibt die eingegebenen Informationen zurück.
        /// </summary>
        /// <returns></returns>
        public DatabaseConnectionInfo GetValues()
        {
            // The returned object comes from the inner control, so it reflects the current field
            // contents rather than any state held by the dialog.
            return _controlDatabaseConnectionInfo.GetValues();
        }

        /// <summary>
        /// Setzt die Inhalt der in der Bearbeitung befindlichen Ansicht auf die Standardinhalte zurück.
        /// </summary>
        public void Reset()
        {
            _controlDatabaseConnectionInfo.Clear();
        }

        /// <summary>
        /// Setzt die angezeigte Datenbankverbindungsinfo.
        /// </summary>
        /// <param name="info">Die anzuzeigende Datenbankverbindungsinfo.</param>
        public void SetValues(DatabaseConnectionInfo info)
        {
            _controlDatabaseConnectionInfo.SetValues(info);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This is designer layout: _panelButtons and _panelContent come from the base dialog, the
        /// inner control starts with empty strings and a null port, and layout is suspended while
        /// sizes are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._controlDatabaseConnectionInfo = new LanvaVan.MelnoFen.Lib.ControlDatabaseConnectionInfo();
            this._panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelButtons
            // 
            this._panelButtons.Location = new System.Drawing.Point(0, 172);
            this._panelButtons.Size = new System.Drawing.Size(473, 40);
            // 
            // _panelContent
            // 
            this._panelContent.Controls.Add(this._controlDatabaseConnectionInfo);
            this._panelContent.Size = new System.Drawing.Size(473, 172);
            // 
            // _controlDatabaseConnectionInfo
            // 
            this._controlDatabaseConnectionInfo.ContextMain = null;
            this._controlDatabaseConnectionInfo.Database = "";
            this._controlDatabaseConnectionInfo.DefaultContextMenuStrip = null;
            this._controlDatabaseConnectionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this._controlDatabaseConnectionInfo.Host = "";
            this._controlDatabaseConnectionInfo.LabelWidth = 139;
            this._controlDatabaseConnectionInfo.Location = new System.Drawing.Point(8, 16);
            this._controlDatabaseConnectionInfo.Margin = new System.Windows.Forms.Padding(5);
            this._controlDatabaseConnectionInfo.MinimumSize = new System.Drawing.Size(320, 120);
            this._controlDatabaseConnectionInfo.Name = "_controlDatabaseConnectionInfo";
            this._controlDatabaseConnectionInfo.Password = "";
            this._controlDatabaseConnectionInfo.Port = null;
            this._controlDatabaseConnectionInfo.SettingName = "";
            this._controlDatabaseConnectionInfo.Size = new System.Drawing.Size(457, 148);
            this._controlDatabaseConnectionInfo.TabIndex = 0;
            this._controlDatabaseConnectionInfo.UserName = "";
            this._controlDatabaseConnectionInfo.Changed += new System.EventHandler(this._controlDatabaseConnectionInfo_Changed);
            // 
            // DialogDatabaseConnectionInfo
            // 
            this.CanAcceptDialog = true;
            this.ClientSize = new System.Drawing.Size(473, 234);
            this.Name = "DialogDatabaseConnectionInfo";
            this.Text = "Datenbankverbindung konfigurieren";
            this._panelContent.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
