namespace LanvaVan.Payment.AllocateBankMovements
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using LanvaVan.MelnoFen.Lib;
    using LanvaVan.Payment.AllocateBankMovements.Properties;

    public class FormNewOpenItemForBankMovement : FormDialog
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox _groupBoxOpenItem;
        private System.Windows.Forms.GroupBox _groupBoxPurpose;
        private System.Windows.Forms.Label _labelDescription;
        private System.Windows.Forms.RichTextBox _richTextBoxPurpose;
        private LanvaVan.MelnoFen.Lib.ControlNumberNameDescription _controlNumberNameDescription;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private RadioButton _radioButtonNumber;
        private RadioButton _radioButtonName;
        private RadioButton _radioButtonDescription;

        public FormNewOpenItemForBankMovement()
        {
            InitializeComponent();
            _controlNumberNameDescription.Changed += ControlNumberNameDescription_Changed;
            _richTextBoxPurpose.SelectionChanged += RichTextBoxPurpose_SelectionChanged;
            this.KeyDown += FormNewOpenItemForBankMovement_KeyDown;
            _richTextBoxPurpose.Select();
        }

        #region Public Properties

        /// <summary>
        /// Holt oder Setzt die lokalisierte Bezeichnung des Offenen Postens.
        /// </summary>
        public string OpenItemDescription { get => _controlNumberNameDescription.DisplayDescription; set => _controlNumberNameDescription.DisplayDescription = value; }

        public string OpenItemName { get => _controlNumberNameDescription.DisplayName; set => _controlNumberNameDescription.DisplayName = value; }

        /// <summary>
        /// Holt oder Setzt die Nummer des Offenen Postens.
        /// </summary>
        public string OpenItemNumber { get => _controlNumberNameDescription.DisplayNumber; set => _controlNumberNameDescription.DisplayNumber = value; }

        public string[] Purpose { get => _richTextBoxPurpose.Lines; set => _richTextBoxPurpose.Lines = value; }

        #endregion Public Properties

        #region Private Methods

        private void FormNewOpenItemForBankMovement_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == (Keys.Control | Keys.Tab))
            {
                this.SetNextChecked();
                e.Handled = true;
            }
        }

        private void SetNextChecked()
        {
            if (_radioButtonNumber.Checked)
            {
                _radioButtonName.Checked = true;
                return;
            }
            if (_radioButtonName.Checked)
            {
                _radioButtonDescription.Checked = true;
                return;
            }
            if (_radioButtonDescription.Checked)
            {
                _radioButtonNumber.Checked = true;
                return;
            }
        }

        protected override void UpdateCanAccept()
        {
            // Anlegen nur möglich wenn eine Nummer gesetzt ist
            if (string.IsNullOrEmpty(OpenItemNumber))
            {
                CanNotAccept(Resources.StatusNewOpenItemMissingNumber);
            }
            else
            {
                CanAccept(string.Format(Resources.StatusNewOpenItemAcceptable, OpenItemNumber));
            }
        }

        /// <summary>
        /// Behandelt das SelectionChanged Ereignis von RichTextBoxPurpose.
        /// </summary>
        private void RichTextBoxPurpose_SelectionChanged(object sender, EventArgs e)
        {
            SetSelection();
        }

        private void SetSelection()
        {
            if (_radioButtonNumber.Checked)
            {
                OpenItemNumber = _richTextBoxPurpose.SelectedText.RemoveLineFeeds().LeftMax(32);
            }
            else if (_radioButtonName.Checked)
            {
                OpenItemName = _richTextBoxPurpose.SelectedText.RemoveLineFeeds().LeftMax(100);
            }
            else if (_radioButtonDescription.Checked)
            {
                OpenItemDescription = _richTextBoxPurpose.SelectedText.RemoveLineFeeds().LeftMax(200);
            }
        }

        /// <summary>
        /// Behandelt die Ereignisse der ControlNumberNameDescription Felder.
        /// </summary>
        private void ControlNumberNameDescription_Changed(object sender, EventArgs e)
        {
            this.UpdateCanAccept();
        }

        #endregion Private Methods

        #region Form dispose and initializing

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            _groupBoxPurpose = new System.Windows.Forms.GroupBox();
            _richTextBoxPurpose = new System.Windows.Forms.RichTextBox();
            _labelDescription = new System.Windows.Forms.Label();
            _groupBoxOpenItem = new System.Windows.Forms.GroupBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            _controlNumberNameDescription = new ControlNumberNameDescription();
            _radioButtonNumber = new RadioButton();
            _radioButtonName = new RadioButton();
            _radioButtonDescription = new RadioButton();
            _panelContent.SuspendLayout();
            _groupBoxPurpose.SuspendLayout();
            _groupBoxOpenItem.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            //
            // _panelButtons
            //
            _panelButtons.Location = new System.Drawing.Point(0, 267);
            _panelButtons.Size = new System.Drawing.Size(444, 40);
            //
            // _panelContent
            //
            _panelContent.Controls.Add(this._groupBoxPurpose);
            _panelContent.Controls.Add(this._groupBoxOpenItem);
            _panelContent.Size = new System.Drawing.Size(444, 267);
            //
            // _groupBoxPurpose
            //
            _groupBoxPurpose.Controls.Add(this._richTextBoxPurpose);
            _groupBoxPurpose.Controls.Add(this._labelDescription);
            _groupBoxPurpose.Dock = System.Windows.Forms.DockStyle.Fill;
            _groupBoxPurpose.Location = new System.Drawing.Point(8, 16);
            _groupBoxPurpose.Name = "_groupBoxPurpose";
            _groupBoxPurpose.Padding = new System.Windows.Forms.Padding(8);
            _groupBoxPurpose.Size = new System.Drawing.Size(428, 142);
            _groupBoxPurpose.TabIndex = 0;
            _groupBoxPurpose.TabStop = false;
            _groupBoxPurpose.Text = "Verwendungszweck";
            //
            // _richTextBoxPurpose
            //
            _richTextBoxPurpose.BackColor = System.Drawing.SystemColors.Window;
            _richTextBoxPurpose.Dock = System.Windows.Forms.DockStyle.Fill;
            _richTextBoxPurpose.HideSelection = false;
            _richTextBoxPurpose.Location = new System.Drawing.Point(8, 42);
            _richTextBoxPurpose.Name = "_richTextBoxPurpose";
            _richTextBoxPurpose.ReadOnly = true;
            _richTextBoxPurpose.Size = new System.Drawing.Size(412, 92);
            _richTextBoxPurpose.TabIndex = 1;
            _richTextBoxPurpose.Text = "";
            //
            // _labelDescription
            //
            _labelDescription.AutoSize = true;
            _labelDescription.Dock = System.Windows.Forms.DockStyle.Top;
            _labelDescription.Location = new System.Drawing.Point(8, 21);
            _labelDescription.Name = "_labelDescription";
            _labelDescription.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            _labelDescription.Size = new System.Drawing.Size(413, 21);
            _labelDescription.TabIndex = 0;
            _labelDescription.Text = "Markieren Sie einen Teil des Verwendungszwecks, um ihn als Nummer zu verwenden.";
            //
            // _groupBoxOpenItem
            //
            _groupBoxOpenItem.Controls.Add(this.tableLayoutPanel1);
            _groupBoxOpenItem.Dock = System.Windows.Forms.DockStyle.Bottom;
            _groupBoxOpenItem.Location = new System.Drawing.Point(8, 158);
            _groupBoxOpenItem.Name = "_groupBoxOpenItem";
            _groupBoxOpenItem.Padding = new System.Windows.Forms.Padding(8);
            _groupBoxOpenItem.Size = new System.Drawing.Size(428, 101);
            _groupBoxOpenItem.TabIndex = 1;
            _groupBoxOpenItem.TabStop = false;
            _groupBoxOpenItem.Text = "Offener Posten";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 24F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(_controlNumberNameDescription, 1, 0);
            tableLayoutPanel1.Controls.Add(_radioButtonNumber, 0, 0);
            tableLayoutPanel1.Controls.Add(_radioButtonName, 0, 1);
            tableLayoutPanel1.Controls.Add(_radioButtonDescription, 0, 2);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(8, 21);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new System.Drawing.Size(412, 72);
            tableLayoutPanel1.TabIndex = 1;
            //
            // _controlNumberNameDescription
            //
            _controlNumberNameDescription.AutoCreateMenuForContext = false;
            _controlNumberNameDescription.CaptionNumber = "&Nummer:";
            _controlNumberNameDescription.ContextMain = null;
            _controlNumberNameDescription.DefaultContextMenuStrip = null;
            _controlNumberNameDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            _controlNumberNameDescription.LabelWidth = 112;
            _controlNumberNameDescription.Location = new System.Drawing.Point(24, 0);
            _controlNumberNameDescription.Margin = new System.Windows.Forms.Padding(0);
            _controlNumberNameDescription.Name = "_controlNumberNameDescription";
            tableLayoutPanel1.SetRowSpan(_controlNumberNameDescription, 3);
            _controlNumberNameDescription.Size = new System.Drawing.Size(388, 72);
            _controlNumberNameDescription.TabIndex = 3;
            _controlNumberNameDescription.UseEnterAsTab = false;
            // 
            // _radioButtonNumber
            // 
            _radioButtonNumber.AutoSize = true;
            _radioButtonNumber.Checked = true;
            _radioButtonNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            _radioButtonNumber.Location = new System.Drawing.Point(0, 0);
            _radioButtonNumber.Margin = new System.Windows.Forms.Padding(0);
            _radioButtonNumber.Name = "_radioButtonNumber";
            _radioButtonNumber.Size = new System.Drawing.Size(24, 24);
            _radioButtonNumber.TabIndex = 0;
            _radioButtonNumber.TabStop = true;
            _radioButtonNumber.UseVisualStyleBackColor = true;
            // 
            // _radioButtonName
            // 
            _radioButtonName.AutoSize = true;
            _radioButtonName.Dock = System.Windows.Forms.DockStyle.Fill;
            _radioButtonName.Location = new System.Drawing.Point(0, 24);
            _radioButtonName.Margin = new System.Windows.Forms.Padding(0);
            _radioButtonName.Name = "_radioButtonName";
            _radioButtonName.Size = new System.Drawing.Size(24, 24);
            _radioButtonName.TabIndex = 1;
            _radioButtonName.UseVisualStyleBackColor = true;
            // 
            // _radioButtonDescription
            // 
            _radioButtonDescription.AutoSize = true;
            _radioButtonDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            _radioButtonDescription.Location = new System.Drawing.Point(0, 48);
            _radioButtonDescription.Margin = new System.Windows.Forms.Padding(0);
            _radioButtonDescription.Name = "_radioButtonDescription";
            _radioButtonDescription.Size = new System.Drawing.Size(24, 24);
            _radioButtonDescription.TabIndex = 2;
            _radioButtonDescription.UseVisualStyleBackColor = true;
            //
            // FormNewOpenItemForBankMovement
            //
            AcceptOnEnter = true;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CanAcceptDialog = true;
            ClientSize = new System.Drawing.Size(444, 329);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            MinimumSize = new System.Drawing.Size(460, 320);
            Name = "FormNewOpenItemForBankMovement";
            Text = "Neuen Offenen Posten anlegen";
            _panelContent.ResumeLayout(false);
            _groupBoxPurpose.ResumeLayout(false);
            _groupBoxPurpose.PerformLayout();
            _groupBoxOpenItem.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
