namespace LanvaVan.Payment.AllocateBankMovements
{
    partial class FormAllocateBankMovements
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private LanvaVan.MelnoFen.Lib.ComponentSearch _componentSearch;
        private System.Windows.Forms.ToolStripContainer _toolStripContainer;
        private System.Windows.Forms.ContextMenuStrip _contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _toolStripMenuItemNewOpenItem;
        private LanvaVan.Base.Lib.ToggleVisibleColumnsDropDownManager _toggleColumnsManager;
        private ControlBankMovementAllocations _controlAllocations;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel _flowLayoutPanelButtons1;
        private System.Windows.Forms.Button _buttonExecute;
        private System.Windows.Forms.Button _buttonExport;
        private System.Windows.Forms.Button _buttonPrint;
        private System.Windows.Forms.Button _buttonUpdate;
        private System.Windows.Forms.Label _labelMandatoryClient;
        private LanvaVan.MelnoFen.Lib.ComboBoxVisibleUniqueObjectExtended _comboBoxMandatoryClient;
        private System.Windows.Forms.Label _labelBankingAccount;
        private LanvaVan.MelnoFen.Lib.ComboBoxVisibleUniqueObjectExtended _comboBoxBankingAccount;
        private System.Windows.Forms.FlowLayoutPanel _flowLayoutPanelButtons2;
        private System.Windows.Forms.Button _buttonBook;
        private LanvaVan.Base.Lib.ToolStripColumnVisibility _toolStripColumnVisibility;
        private MelnoFen.Lib.ToolStripManagementFormUserSettings _toolStripManagementFormUserSettings;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this._controlAllocations = new LanvaVan.Payment.AllocateBankMovements.ControlBankMovementAllocations();
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._toolStripMenuItemNewOpenItem = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStripColumnVisibility = new LanvaVan.Base.Lib.ToolStripColumnVisibility();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._flowLayoutPanelButtons2 = new System.Windows.Forms.FlowLayoutPanel();
            this._buttonBook = new System.Windows.Forms.Button();
            this._comboBoxBankingAccount = new LanvaVan.MelnoFen.Lib.ComboBoxVisibleUniqueObjectExtended();
            this._labelBankingAccount = new System.Windows.Forms.Label();
            this._comboBoxMandatoryClient = new LanvaVan.MelnoFen.Lib.ComboBoxVisibleUniqueObjectExtended();
            this._labelMandatoryClient = new System.Windows.Forms.Label();
            this._flowLayoutPanelButtons1 = new System.Windows.Forms.FlowLayoutPanel();
            this._buttonExecute = new System.Windows.Forms.Button();
            this._buttonExport = new System.Windows.Forms.Button();
            this._buttonPrint = new System.Windows.Forms.Button();
            this._buttonUpdate = new System.Windows.Forms.Button();
            this._toggleColumnsManager = new LanvaVan.Base.Lib.ToggleVisibleColumnsDropDownManager(this.components);
            this._componentSearch = new LanvaVan.MelnoFen.Lib.ComponentSearch(this.components);
            this._toolStripManagementFormUserSettings = new LanvaVan.MelnoFen.Lib.ToolStripManagementFormUserSettings(this.components);
            this._toolStripContainer.ContentPanel.SuspendLayout();
            this._toolStripContainer.TopToolStripPanel.SuspendLayout();
            this._toolStripContainer.SuspendLayout();
            this._contextMenuStrip.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            this._flowLayoutPanelButtons2.SuspendLayout();
            this._flowLayoutPanelButtons1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStripContainer
            // 
            // 
            // _toolStripContainer.ContentPanel
            // 
            this._toolStripContainer.ContentPanel.Controls.Add(this._controlAllocations);
            this._toolStripContainer.ContentPanel.Size = new System.Drawing.Size(1643, 474);
            this._toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._toolStripContainer.Location = new System.Drawing.Point(8, 112);
            this._toolStripContainer.Margin = new System.Windows.Forms.Padding(0);
            this._toolStripContainer.Name = "_toolStripContainer";
            this._toolStripContainer.Size = new System.Drawing.Size(1643, 499);
            this._tableLayoutPanel.SetColumnSpan(this._toolStripContainer, 2);
            this._toolStripContainer.TabIndex = 5;
            this._toolStripContainer.Text = "toolStripContainer1";
            // 
            // _toolStripContainer.TopToolStripPanel
            // 
            this._toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripManagementFormUserSettings);
            this._toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripColumnVisibility);
            // 
            // _controlAllocations
            // 
            this._controlAllocations.ContextMain = null;
            this._controlAllocations.ContextMenuStrip = this._contextMenuStrip;
            this._controlAllocations.DefaultContextMenuStrip = null;
            this._controlAllocations.Dock = System.Windows.Forms.DockStyle.Fill;
            this._controlAllocations.Location = new System.Drawing.Point(0, 0);
            this._controlAllocations.MandatoryClient = null;
            this._controlAllocations.Name = "_controlAllocations";
            this._controlAllocations.Size = new System.Drawing.Size(1643, 474);
            this._controlAllocations.TabIndex = 0;
            this._controlAllocations.VisibleColumns = new string[] {
        "ColSelect",
        "ColEntryDate",
        "ColValueDate",
        "ColPurpose",
        "ColAmount",
        "ColCurrency",
        "ColPrimaNota",
        "ColTransactionType",
        "ColSortCode",
        "ColBankAccountNumber",
        "ColCorrespondentSortCode",
        "ColCorrespondentBankAccountNumber",
        "ColCorrespondentName",
        "ColAccountTypeNumber",
        "ColAccountTypeName",
        "ColAccountNumber",
        "ColAccountName",
        "ColOpenItemNumber",
        "ColOpenItemName",
        "ColRating"};
            this._controlAllocations.SelectedChanged += new System.EventHandler(this.ControlAllocations_SelectedChanged);
            // 
            // _contextMenuStrip
            // 
            this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripMenuItemNewOpenItem});
            this._contextMenuStrip.Name = "_contextMenuStripOpenItems";
            this._contextMenuStrip.Size = new System.Drawing.Size(234, 48);
            // 
            // _toolStripMenuItemNewOpenItem
            // 
            this._toolStripMenuItemNewOpenItem.Enabled = false;
            this._toolStripMenuItemNewOpenItem.Name = "_toolStripMenuItemNewOpenItem";
            this._toolStripMenuItemNewOpenItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this._toolStripMenuItemNewOpenItem.Size = new System.Drawing.Size(233, 22);
            this._toolStripMenuItemNewOpenItem.Text = "Neuer Offener Posten";
            this._toolStripMenuItemNewOpenItem.Click += new System.EventHandler(this.ToolStripMenuItemNewOpenItem_Click);
            // 
            // _toolStripColumnVisibility
            // 
            this._toolStripColumnVisibility.ControlColumnVisibility = this._controlAllocations;
            this._toolStripColumnVisibility.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStripColumnVisibility.Location = new System.Drawing.Point(88, 0);
            this._toolStripColumnVisibility.Name = "_toolStripColumnVisibility";
            this._toolStripColumnVisibility.Size = new System.Drawing.Size(102, 25);
            this._toolStripColumnVisibility.TabIndex = 1;
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 2;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Controls.Add(this._flowLayoutPanelButtons2, 0, 7);
            this._tableLayoutPanel.Controls.Add(this._comboBoxBankingAccount, 1, 1);
            this._tableLayoutPanel.Controls.Add(this._labelBankingAccount, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._comboBoxMandatoryClient, 1, 0);
            this._tableLayoutPanel.Controls.Add(this._labelMandatoryClient, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._flowLayoutPanelButtons1, 0, 3);
            this._tableLayoutPanel.Controls.Add(this._toolStripContainer, 0, 5);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.Padding = new System.Windows.Forms.Padding(8, 16, 8, 8);
            this._tableLayoutPanel.RowCount = 8;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(1659, 659);
            this._tableLayoutPanel.TabIndex = 6;
            // 
            // _flowLayoutPanelButtons2
            // 
            this._tableLayoutPanel.SetColumnSpan(this._flowLayoutPanelButtons2, 2);
            this._flowLayoutPanelButtons2.Controls.Add(this._buttonBook);
            this._flowLayoutPanelButtons2.Dock = System.Windows.Forms.DockStyle.Fill;
            this._flowLayoutPanelButtons2.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this._flowLayoutPanelButtons2.Location = new System.Drawing.Point(8, 619);
            this._flowLayoutPanelButtons2.Margin = new System.Windows.Forms.Padding(0);
            this._flowLayoutPanelButtons2.Name = "_flowLayoutPanelButtons2";
            this._flowLayoutPanelButtons2.Size = new System.Drawing.Size(1643, 32);
            this._flowLayoutPanelButtons2.TabIndex = 11;
            // 
            // _buttonBook
            // 
            this._buttonBook.AutoSize = true;
            this._buttonBook.Enabled = false;
            this._buttonBook.Location = new System.Drawing.Point(1547, 4);
            this._buttonBook.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
            this._buttonBook.Name = "_buttonBook";
            this._buttonBook.Size = new System.Drawing.Size(96, 24);
            this._buttonBook.TabIndex = 0;
            this._buttonBook.Text = "Buchen";
            this._buttonBook.UseVisualStyleBackColor = true;
            this._buttonBook.Click += new System.EventHandler(this.ButtonBook_Click);
            // 
            // _comboBoxBankingAccount
            // 
            this._comboBoxBankingAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this._comboBoxBankingAccount.Location = new System.Drawing.Point(112, 40);
            this._comboBoxBankingAccount.Margin = new System.Windows.Forms.Padding(0);
            this._comboBoxBankingAccount.MinDropDownWidth = 200;
            this._comboBoxBankingAccount.Name = "_comboBoxBankingAccount";
            this._comboBoxBankingAccount.SelectedIndex = -1;
            this._comboBoxBankingAccount.Size = new System.Drawing.Size(1539, 24);
            this._comboBoxBankingAccount.TabIndex = 10;
            this._comboBoxBankingAccount.SelectedChanged += new System.EventHandler(this.ComboBoxBankingAccounts_SelectedChanged);
            // 
            // _labelBankingAccount
            // 
            this._labelBankingAccount.AutoSize = true;
            this._labelBankingAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelBankingAccount.Location = new System.Drawing.Point(8, 40);
            this._labelBankingAccount.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this._labelBankingAccount.Name = "_labelBankingAccount";
            this._labelBankingAccount.Size = new System.Drawing.Size(104, 20);
            this._labelBankingAccount.TabIndex = 9;
            this._labelBankingAccount.Text = "Banking-Konto:";
            this._labelBankingAccount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _comboBoxMandatoryClient
            // 
            this._comboBoxMandatoryClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this._comboBoxMandatoryClient.Location = new System.Drawing.Point(112, 16);
            this._comboBoxMandatoryClient.Margin = new System.Windows.Forms.Padding(0);
            this._comboBoxMandatoryClient.MinDropDownWidth = 200;
            this._comboBoxMandatoryClient.Name = "_comboBoxMandatoryClient";
            this._comboBoxMandatoryClient.SelectedIndex = -1;
            this._comboBoxMandatoryClient.Size = new System.Drawing.Size(1539, 24);
            this._comboBoxMandatoryClient.TabIndex = 8;
            this._comboBoxMandatoryClient.SelectedChanged += new System.EventHandler(this.ComboBoxMandatoryClient_SelectedChanged);
            // 
            // _labelMandatoryClient
            // 
            this._labelMandatoryClient.AutoSize = true;
            this._labelMandatoryClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelMandatoryClient.Location = new System.Drawing.Point(8, 16);
            this._labelMandatoryClient.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
            this._labelMandatoryClient.Name = "_labelMandatoryClient";
            this._labelMandatoryClient.Size = new System.Drawing.Size(104, 20);
            this._labelMandatoryClient.TabIndex = 7;
            this._labelMandatoryClient.Text = "Mandant:";
            this._labelMandatoryClient.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _flowLayoutPanelButtons1
            // 
            this._tableLayoutPanel.SetColumnSpan(this._flowLayoutPanelButtons1, 2);
            this._flowLayoutPanelButtons1.Controls.Add(this._buttonExecute);
            this._flowLayoutPanelButtons1.Controls.Add(this._buttonExport);
            this._flowLayoutPanelButtons1.Controls.Add(this._buttonPrint);
            this._flowLayoutPanelButtons1.Controls.Add(this._buttonUpdate);
            this._flowLayoutPanelButtons1.Dock = System.Windows.Forms.DockStyle.Fill;
            this._flowLayoutPanelButtons1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this._flowLayoutPanelButtons1.Location = new System.Drawing.Point(8, 72);
            this._flowLayoutPanelButtons1.Margin = new System.Windows.Forms.Padding(0);
            this._flowLayoutPanelButtons1.Name = "_flowLayoutPanelButtons1";
            this._flowLayoutPanelButtons1.Size = new System.Drawing.Size(1643, 32);
            this._flowLayoutPanelButtons1.TabIndex = 6;
            // 
            // _buttonExecute
            // 
            this._buttonExecute.AutoSize = true;
            this._buttonExecute.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._buttonExecute.Enabled = false;
            this._buttonExecute.Location = new System.Drawing.Point(1547, 4);
            this._buttonExecute.Margin = new System.Windows.Forms.Padding(4, 4, 0, 4);
            this._buttonExecute.Name = "_buttonExecute";
            this._buttonExecute.Size = new System.Drawing.Size(96, 24);
            this._buttonExecute.TabIndex = 3;
            this._buttonExecute.Text = "Auswerten";
            this._buttonExecute.UseVisualStyleBackColor = true;
            this._buttonExecute.Click += new System.EventHandler(this.ButtonExecute_Click);
            // 
            // _buttonExport
            // 
            this._buttonExport.AutoSize = true;
            this._buttonExport.Enabled = false;
            this._buttonExport.Location = new System.Drawing.Point(1443, 4);
            this._buttonExport.Margin = new System.Windows.Forms.Padding(4);
            this._buttonExport.Name = "_buttonExport";
            this._buttonExport.Size = new System.Drawing.Size(96, 24);
            this._buttonExport.TabIndex = 2;
            this._buttonExport.Text = "Exportieren";
            this._buttonExport.UseVisualStyleBackColor = true;
            // 
            // _buttonPrint
            // 
            this._buttonPrint.AutoSize = true;
            this._buttonPrint.Enabled = false;
            this._buttonPrint.Location = new System.Drawing.Point(1339, 4);
            this._buttonPrint.Margin = new System.Windows.Forms.Padding(4);
            this._buttonPrint.Name = "_buttonPrint";
            this._buttonPrint.Size = new System.Drawing.Size(96, 24);
            this._buttonPrint.TabIndex = 1;
            this._buttonPrint.Text = "Drucken";
            this._buttonPrint.UseVisualStyleBackColor = true;
            // 
            // _buttonUpdate
            // 
            this._buttonUpdate.AutoSize = true;
            this._buttonUpdate.Enabled = false;
            this._buttonUpdate.Location = new System.Drawing.Point(1235, 4);
            this._buttonUpdate.Margin = new System.Windows.Forms.Padding(4);
            this._buttonUpdate.Name = "_buttonUpdate";
            this._buttonUpdate.Size = new System.Drawing.Size(96, 24);
            this._buttonUpdate.TabIndex = 0;
            this._buttonUpdate.Text = "Aktualisieren";
            this._buttonUpdate.UseVisualStyleBackColor = true;
            this._buttonUpdate.Click += new System.EventHandler(this.ButtonUpdate_Click);
            // 
            // _toggleColumnsManager
            // 
            this._toggleColumnsManager.ControlToggle = this._controlAllocations;
            // 
            // _componentSearch
            // 
            this._componentSearch.FormDetail = null;
            this._componentSearch.FormStartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this._componentSearch.NotifyFailedSearch = false;
            this._componentSearch.ToolStrip = this._contextMenuStrip;
            // 
            // _toolStripManagementFormUserSettings
            // 
            this._toolStripManagementFormUserSettings.Dock = System.Windows.Forms.DockStyle.None;
            this._toolStripManagementFormUserSettings.Location = new System.Drawing.Point(3, 0);
            this._toolStripManagementFormUserSettings.Name = "_toolStripManagementFormUserSettings";
            this._toolStripManagementFormUserSettings.Size = new System.Drawing.Size(85, 25);
            this._toolStripManagementFormUserSettings.TabIndex = 12;
            // 
            // FormAllocateBankMovements
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1659, 681);
            this.Controls.Add(this._tableLayoutPanel);
            this.Name = "FormAllocateBankMovements";
            this.Text = "Bankbewegungen verbuchen";
            this.Controls.SetChildIndex(this._tableLayoutPanel, 0);
            this._toolStripContainer.ContentPanel.ResumeLayout(false);
            this._toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this._toolStripContainer.TopToolStripPanel.PerformLayout();
            this._toolStripContainer.ResumeLayout(false);
            this._toolStripContainer.PerformLayout();
            this._contextMenuStrip.ResumeLayout(false);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this._flowLayoutPanelButtons2.ResumeLayout(false);
            this._flowLayoutPanelButtons2.PerformLayout();
            this._flowLayoutPanelButtons1.ResumeLayout(false);
            this._flowLayoutPanelButtons1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
