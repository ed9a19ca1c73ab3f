/*
 * A WinForms user control for editing a MySQL connection setting: host, port, user name, password,
 * database and a display name. Typed properties read the trimmed box texts, and GetValues and
 * SetValues move them to and from a DatabaseConnectionInfo. Each text change raises OnChanged, and
 * every change except the password also rebuilds a suggested display name. Entering the database
 * box asks the server for its database names, and IsExistingDatabase checks the current text
 * against that list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.Transactions;


namespace LanvaVan.MelnoFen.Lib
{
    public class ControlDatabaseConnectionInfo : ControlStandard
    {
        #region Fields

        const string _AT_SEPARATOR = "@";

        #endregion Fields

        #region Constructors

        public ControlDatabaseConnectionInfo()
        {
            InitializeComponent();
            // With a validating type, the masked box checks its text as a UInt16 when focus leaves
            // and raises TypeValidationCompleted, which decides whether the box may lose focus.
            this._maskedTextBoxDbPort.ValidatingType = typeof(UInt16);
        }

        #endregion Constructors

        #region Public Members

        public string Database
        {
            get { return this._comboBoxDatabase.Text.Trim(); }
            set { this._comboBoxDatabase.Text = value; }
        }

        public string Host
        {
            get { return this._textBoxDbHost.Text.Trim(); }
            set { this._textBoxDbHost.Text = value; }
        }

        public string Password
        {
            get { return this._textBoxDbPassword.Text.Trim(); }
            set { this._textBoxDbPassword.Text = value; }
        }

        public UInt16? Port
        {
            get
            {
                try
                {
                    // Empty text throws FormatException, and text such as "70000" throws
                    // OverflowException, so both come back as null instead of a port.
                    return Convert.ToUInt16(this._maskedTextBoxDbPort.Text);
                }
                catch (FormatException)
                {
                    return null;
                }
                catch (OverflowException)
                {
                    return null;
                }
            }
            // A null port gives an empty string from Nullable.ToString, which clears the box.
            set { this._maskedTextBoxDbPort.Text = value.ToString(); }
        }

        public string SettingName
        {
            get { return this._textBoxName.Text.Trim(); }
            set { this._textBoxName.Text = value; }
        }

        public string UserName
        {
            get { return this._textBoxDbUserName.Text.Trim(); }
            set { this._textBoxDbUserName.Text = value; }
        }

        public void Clear()
        {
            this._textBoxName.Clear();
            this._comboBoxDatabase.SelectedValue = null;
            this._comboBoxDatabase.Items.Clear();
            this._textBoxDbHost.Clear();
            this._maskedTextBoxDbPort.Clear();
            this._textBoxDbUserName.Clear();
            this._textBoxDbPassword.Clear();
        }

        public DatabaseConnectionInfo GetValues()
        {
            return new DatabaseConnectionInfo(
                SettingName, Database, Host, Port, UserName, Password);
        }

        /// <summary>
        /// True only after UpdateAvailableDatabases has filled the list and the typed text matches
        /// an entry exactly, with case and spaces as typed.
        /// </summary>
        public bool IsExistingDatabase()
        {
            if (this._comboBoxDatabase.DataSource == null || String.IsNullOrEmpty(this._comboBoxDatabase.Text))
            {
                return false;
            }
            else
            {
                // DataSource is only ever assigned a List<string> in UpdateAvailableDatabases,
                // which is what this cast relies on.
                return ((List<string>)this._comboBoxDatabase.DataSource).Contains(this._comboBoxDatabase.Text);
            }
        }

        /// <summary>
        /// Each setter raises the matching TextChanged handler, so SuggestName runs several times
        /// with partly filled fields. Because UserName is set after SettingName, a name that is
        /// empty or contains "@" is then rebuilt from the new values.
        /// </summary>
        public void SetValues(DatabaseConnectionInfo info)
        {
            Condition.ArgumentIsNotNull<DatabaseConnectionInfo>(info, "info");
            this.Database = info.DataBase;
            this.Host = info.Host;
            this.Port = info.Port;
            this.SettingName = info.Name;
            this.UserName = info.UserName;
            this.Password = info.Password;
        }

        #endregion Public Members

        #region Event Handling

        private void _comboBoxDatabase_Enter(object sender, EventArgs e)
        {
            this.UpdateAvailableDatabases();
        }

        private void _comboBoxDatabase_TextChanged(object sender, EventArgs e)
        {
            // Here the name is suggested before OnChanged, so listeners of a database change
            // already see the new name.
            SuggestName();
            OnChanged();
        }

        private void _maskedTextBoxDbPort_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
            SuggestName();
        }

        private void _maskedTextBoxDbPort_TypeValidationCompleted(object sender, TypeValidationEventArgs e)
        {
            // Cancels only for non-empty text that is not a valid UInt16, so the user must fix a
            // bad port before leaving, while an empty box may be left.
            e.Cancel = !String.IsNullOrEmpty(this._maskedTextBoxDbPort.Text) && !e.IsValidInput;
        }

        private void _textBoxDbHost_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
            SuggestName();
        }

        private void _textBoxDbPassword_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void _textBoxDbUserName_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
            SuggestName();
        }

        #endregion Event Handling

        #region Private Members

        private void SuggestName()
        {
            String suggestedName = String.Empty;
            if (!String.IsNullOrWhiteSpace(this.UserName) &&
                !String.IsNullOrWhiteSpace(this.Host) &&
                !String.IsNullOrWhiteSpace(this.Database))
            {
                if (this.Port.HasValue)
                {
                    // MySQL default port.
                    if (this.Port.Value != 3306)
                    {
                        suggestedName = this.UserName + _AT_SEPARATOR + this.Host + ":" + this.Port.ToString() + "/" + this.Database;
                    }
                    else
                    {
                        suggestedName = this.UserName + _AT_SEPARATOR + this.Host + "/" + this.Database;
                    }
                }
                else
                {
                    suggestedName = this.UserName + _AT_SEPARATOR + this.Host + "/" + this.Database;
                }
            }

            // Name has not been set, or name is standard name.
            if (String.IsNullOrEmpty(this.SettingName) || this.SettingName.Contains(_AT_SEPARATOR))
                this.SettingName = suggestedName;
        }

        private void UpdateAvailableDatabases()
        {
            // Save old value of combo box, if the old value is in the list again after update, it will
            // be reselected.
            String savedValue = this._comboBoxDatabase.Text;

            // Get available databases.
            List<string> availableDatabases = MySqlUtil.GetAvailableDatabaseNames(
                                this.Host,
                                this.Port.GetValueOrDefault(3306),      // MySQL default port.
                                this.UserName,
                                this.Password).ToList();

            // Update combo box data source.
            this._comboBoxDatabase.DataSource = availableDatabases;

            if (availableDatabases.Contains(savedValue))
            {
                this._comboBoxDatabase.Text = savedValue;
            }

            // The list decides whether the database exists, so listeners re-check even when the
            // text stayed the same.
            OnChanged();
        }

        #endregion Private Members

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._textBoxDbPassword = new System.Windows.Forms.TextBox();
            this._textBoxDbUserName = new System.Windows.Forms.TextBox();
            this._textBoxDbHost = new System.Windows.Forms.TextBox();
            this._labelDbPassword = new System.Windows.Forms.Label();
            this._labelDbUserName = new System.Windows.Forms.Label();
            this._labelDBHost = new System.Windows.Forms.Label();
            this._labelDb = new System.Windows.Forms.Label();
            this._labelName = new System.Windows.Forms.Label();
            this._textBoxName = new System.Windows.Forms.TextBox();
            this._maskedTextBoxDbPort = new System.Windows.Forms.MaskedTextBox();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this._comboBoxDatabase = new System.Windows.Forms.ComboBox();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _textBoxDbPassword
            // 
            this._tableLayoutPanel.SetColumnSpan(this._textBoxDbPassword, 4);
            this._textBoxDbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this._textBoxDbPassword.Location = new System.Drawing.Point(104, 51);
            this._textBoxDbPassword.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this._textBoxDbPassword.MaxLength = 0;
            this._textBoxDbPassword.Name = "_textBoxDbPassword";
            this._textBoxDbPassword.PasswordChar = '*';
            this._textBoxDbPassword.Size = new System.Drawing.Size(222, 20);
            this._textBoxDbPassword.TabIndex = 7;
            this._textBoxDbPassword.TextChanged += new System.EventHandler(this._textBoxDbPassword_TextChanged);
            // 
            // _textBoxDbUserName
            // 
            this._tableLayoutPanel.SetColumnSpan(this._textBoxDbUserName, 4);
            this._textBoxDbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._textBoxDbUserName.Location = new System.Drawing.Point(104, 27);
            this._textBoxDbUserName.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this._textBoxDbUserName.MaxLength = 0;
            this._textBoxDbUserName.Name = "_textBoxDbUserName";
            this._textBoxDbUserName.Size = new System.Drawing.Size(222, 20);
            this._textBoxDbUserName.TabIndex = 5;
            this._textBoxDbUserName.TextChanged += new System.EventHandler(this._textBoxDbUserName_TextChanged);
            // 
            // _textBoxDbHost
            // 
            this._textBoxDbHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this._textBoxDbHost.Location = new System.Drawing.Point(104, 3);
            this._textBoxDbHost.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this._textBoxDbHost.MaxLength = 0;
            this._textBoxDbHost.Name = "_textBoxDbHost";
            this._textBoxDbHost.Size = new System.Drawing.Size(110, 20);
            this._textBoxDbHost.TabIndex = 1;
            this._textBoxDbHost.TextChanged += new System.EventHandler(this._textBoxDbHost_TextChanged);
            // 
            // _labelDbPassword
            // 
            this._labelDbPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelDbPassword.Location = new System.Drawing.Point(0, 48);
            this._labelDbPassword.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._labelDbPassword.Name = "_labelDbPassword";
            this._labelDbPassword.Size = new System.Drawing.Size(100, 24);
            this._labelDbPassword.TabIndex = 6;
            this._labelDbPassword.Text = "Passwort:";
            this._labelDbPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _labelDbUserName
            // 
            this._labelDbUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelDbUserName.Location = new System.Drawing.Point(0, 24);
            this._labelDbUserName.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._labelDbUserName.Name = "_labelDbUserName";
            this._labelDbUserName.Size = new System.Drawing.Size(100, 24);
            this._labelDbUserName.TabIndex = 4;
            this._labelDbUserName.Text = "Benutzername:";
            this._labelDbUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _labelDBHost
            // 
            this._labelDBHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelDBHost.Location = new System.Drawing.Point(0, 0);
            this._labelDBHost.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._labelDBHost.Name = "_labelDBHost";
            this._labelDBHost.Size = new System.Drawing.Size(100, 24);
            this._labelDBHost.TabIndex = 0;
            this._labelDBHost.Text = "Server:";
            this._labelDBHost.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _labelDb
            // 
            this._labelDb.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelDb.Location = new System.Drawing.Point(0, 72);
            this._labelDb.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._labelDb.Name = "_labelDb";
            this._labelDb.Size = new System.Drawing.Size(100, 24);
            this._labelDb.TabIndex = 8;
            this._labelDb.Text = "Datenbank:";
            this._labelDb.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _labelName
            // 
            this._labelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelName.Location = new System.Drawing.Point(0, 96);
            this._labelName.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this._labelName.Name = "_labelName";
            this._labelName.Size = new System.Drawing.Size(100, 24);
            this._labelName.TabIndex = 10;
            this._labelName.Text = "Name:";
            this._labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _textBoxName
            // 
            this._tableLayoutPanel.SetColumnSpan(this._textBoxName, 4);
            this._textBoxName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._textBoxName.Location = new System.Drawing.Point(104, 99);
            this._textBoxName.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this._textBoxName.MaxLength = 100;
            this._textBoxName.Name = "_textBoxName";
            this._textBoxName.Size = new System.Drawing.Size(222, 20);
            this._textBoxName.TabIndex = 11;
            // 
            // _maskedTextBoxDbPort
            // 
            this._maskedTextBoxDbPort.Dock = System.Windows.Forms.DockStyle.Fill;
            this._maskedTextBoxDbPort.Location = new System.Drawing.Point(274, 3);
            this._maskedTextBoxDbPort.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this._maskedTextBoxDbPort.Name = "_maskedTextBoxDbPort";
            this._maskedTextBoxDbPort.Size = new System.Drawing.Size(52, 20);
            this._maskedTextBoxDbPort.TabIndex = 3;
            this._maskedTextBoxDbPort.TypeValidationCompleted += new System.Windows.Forms.TypeValidationEventHandler(this._maskedTextBoxDbPort_TypeValidationCompleted);
            this._maskedTextBoxDbPort.TextChanged += new System.EventHandler(this._maskedTextBoxDbPort_TextChanged);
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 5;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this._tableLayoutPanel.Controls.Add(this.label1, 3, 0);
            this._tableLayoutPanel.Controls.Add(this._labelName, 0, 4);
            this._tableLayoutPanel.Controls.Add(this._labelDb, 0, 3);
            this._tableLayoutPanel.Controls.Add(this._maskedTextBoxDbPort, 4, 0);
            this._tableLayoutPanel.Controls.Add(this._textBoxName, 1, 4);
            this._tableLayoutPanel.Controls.Add(this._textBoxDbPassword, 1, 2);
            this._tableLayoutPanel.Controls.Add(this._labelDBHost, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._labelDbPassword, 0, 2);
            this._tableLayoutPanel.Controls.Add(this._textBoxDbUserName, 1, 1);
            this._tableLayoutPanel.Controls.Add(this._textBoxDbHost, 1, 0);
            this._tableLayoutPanel.Controls.Add(this._labelDbUserName, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._comboBoxDatabase, 1, 3);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 6;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(326, 120);
            this._tableLayoutPanel.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(222, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 24);
            this.label1.TabIndex = 2;
            this.label1.Text = "Port:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _comboBoxDatabase
            // 
            this._tableLayoutPanel.SetColumnSpan(this._comboBoxDatabase, 4);
            this._comboBoxDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this._comboBoxDatabase.FormattingEnabled = true;
            this._comboBoxDatabase.Location = new System.Drawing.Point(104, 75);
            this._comboBoxDatabase.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this._comboBoxDatabase.Name = "_comboBoxDatabase";
            this._comboBoxDatabase.Size = new System.Drawing.Size(222, 21);
            this._comboBoxDatabase.TabIndex = 9;
            this._comboBoxDatabase.TextChanged += new System.EventHandler(this._comboBoxDatabase_TextChanged);
            this._comboBoxDatabase.Enter += new System.EventHandler(this._comboBoxDatabase_Enter);
            // 
            // ControlDatabaseConnectionInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(320, 120);
            this.Name = "ControlDatabaseConnectionInfo";
            this.Size = new System.Drawing.Size(326, 120);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);


        }

        #endregion

        #region Fields

        private System.Windows.Forms.TextBox _textBoxDbPassword;
        private System.Windows.Forms.TextBox _textBoxDbUserName;
        private System.Windows.Forms.TextBox _textBoxDbHost;
        private System.Windows.Forms.Label _labelDbPassword;
        private System.Windows.Forms.Label _labelDbUserName;
        private System.Windows.Forms.Label _labelDBHost;
        private System.Windows.Forms.Label _labelDb;
        private System.Windows.Forms.Label _labelName;
        private System.Windows.Forms.TextBox _textBoxName;
        private System.Windows.Forms.MaskedTextBox _maskedTextBoxDbPort;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        /// <summary>
        /// Holds the "Port:" caption placed beside the port box in the first row.
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _comboBoxDatabase;

        #endregion Fields
    }
}
