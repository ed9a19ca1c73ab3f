/*
 * Declares the fields of the expenditure report form and builds its control tree. A top panel
 * holds the settings control on the left and, on the right, the period picker above a
 * right-to-left row of execute, export and print buttons. Below it, a tool strip container hosts
 * the expenditure grid and seven tool strips, six of which get the grid as their target. All three
 * buttons start disabled. The settings, period picker, button and FormClosed events are wired to
 * handlers in the other part of the class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
namespace LanvaVan.Base.ReportExpenditure
{
    public partial class FormExpenditure
    {
        private readonly ReportFormKeyEventHandler _formKeyEvenHandler;
        private bool _allowExecute;
        private bool _allowExport;
        private bool _allowPrint;
        private IContainer components;
        private Panel _panelTop;
        private Panel _panelLeft;
        private Panel _panelRight;
        private ControlPeriodPicker _controlPeriodPicker;
        private Panel _panelButtons;
        private FlowLayoutPanel _flowLayoutPanel;
        private Button _buttonExecute;
        private Button _buttonExport;
        private Button _buttonPrint;
        private Panel _panelBottom;
        private ControlExpenditure _controlExpenditure;
        private ControlSettingsExpenditure _controlSettings;
        private Panel _panelPeriod;
        private ToolStripContainer _toolStripContainer;
        private ToolStripColumnVisibility _toolStripColumnVisibility;
        private ToolStripCompensationVisibility _toolStripCompensationVisibility;
        private ToolStripExpandAndCollapseAll _toolStripExpandAndCollapseAll;
        private ToolStripCompressed _toolStripCompressed;
        private ToolStripCancelation _toolStripCancelation;
        private ToolStripGrouping _toolStripGrouping;
        private ToolStripManagementFormUserSettings _toolStripManagementFormUserSettings;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on every container while children are added and resumed at the end.
        /// The two SetChildIndex calls leave _panelBottom at index 0 and _panelTop after it.
        /// WinForms docks the higher index first, so the Top panel takes its 120 pixels and the
        /// Fill panel gets the rest.
        /// </summary>
        private void  InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormExpenditure));
            _panelTop = new System.Windows.Forms.Panel();
            _panelLeft = new System.Windows.Forms.Panel();
            _controlSettings = new LanvaVan.Base.ReportExpenditure.ControlSettingsExpenditure();
            _panelRight = new System.Windows.Forms.Panel();
            _panelPeriod = new System.Windows.Forms.Panel();
            _controlPeriodPicker = new LanvaVan.MelnoFen.Lib.ControlPeriodPicker();
            _panelButtons = new System.Windows.Forms.Panel();
            _flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            _buttonExecute = new System.Windows.Forms.Button();
            _buttonExport = new System.Windows.Forms.Button();
            _buttonPrint = new System.Windows.Forms.Button();
            _panelBottom = new System.Windows.Forms.Panel();
            _toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            _controlExpenditure = new LanvaVan.Base.ReportExpenditure.ControlExpenditure();
            _toolStripManagementFormUserSettings = new ToolStripManagementFormUserSettings(this.components);
            _toolStripColumnVisibility = new ToolStripColumnVisibility();
            _toolStripExpandAndCollapseAll = new ToolStripExpandAndCollapseAll();
            _toolStripGrouping = new LanvaVan.Base.ReportExpenditure.ToolStripGrouping(this.components);
            _toolStripCancelation = new ToolStripCancelation(this.components);
            _toolStripCompressed = new ToolStripCompressed(this.components);
            _toolStripCompensationVisibility = new LanvaVan.Base.ReportExpenditure.ToolStripCompensationVisibility(this.components);
            _panelTop.SuspendLayout();
            _panelLeft.SuspendLayout();
            _panelRight.SuspendLayout();
            _panelPeriod.SuspendLayout();
            _panelButtons.SuspendLayout();
            _flowLayoutPanel.SuspendLayout();
            _panelBottom.SuspendLayout();
            _toolStripContainer.ContentPanel.SuspendLayout();
            _toolStripContainer.TopToolStripPanel.SuspendLayout();
            _toolStripContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelTop
            // 
            _panelTop.Controls.Add(this._panelLeft);
            _panelTop.Controls.Add(this._panelRight);
            _panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            _panelTop.Location = new System.Drawing.Point(0, 0);
            _panelTop.Name = "_panelTop";
            _panelTop.Size = new System.Drawing.Size(1264, 120);
            _panelTop.TabIndex = 14;
            // 
            // _panelLeft
            // 
            _panelLeft.Controls.Add(this._controlSettings);
            _panelLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            _panelLeft.Location = new System.Drawing.Point(0, 0);
            _panelLeft.Name = "_panelLeft";
            _panelLeft.Padding = new System.Windows.Forms.Padding(8, 16, 0, 8);
            _panelLeft.Size = new System.Drawing.Size(952, 120);
            _panelLeft.TabIndex = 12;
            // 
            // _controlSettings
            // 
            _controlSettings.AccountingUnit = null;
            _controlSettings.AccountType = null;
            _controlSettings.Assessment = null;
            _controlSettings.ContextMain = null;
            _controlSettings.DefaultContextMenuStrip = null;
            _controlSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            _controlSettings.FilterLeft = ((List<IAccount>)(resources.GetObject("_controlSettings.FilterLeft")));
            _controlSettings.FilterRight = ((List<IAccount>)(resources.GetObject("_controlSettings.FilterRight")));
            _controlSettings.LabelWidth = 108;
            _controlSettings.Location = new System.Drawing.Point(8, 16);
            _controlSettings.MandatoryClient = null;
            _controlSettings.Name = "_controlSettings";
            _controlSettings.ShowAccountingUnit = false;
            _controlSettings.ShowAssessment = false;
            _controlSettings.ShowMandatoryClient = false;
            _controlSettings.Size = new System.Drawing.Size(944, 96);
            _controlSettings.TabIndex = 0;
            _controlSettings.PreferredHeightChanged += new System.EventHandler(this._controlSettings_PreferredHeightChanged);
            _controlSettings.Changed += new System.EventHandler(this._controlSettings_Changed);
            // 
            // _panelRight
            // 
            _panelRight.Controls.Add(this._panelPeriod);
            _panelRight.Controls.Add(this._panelButtons);
            _panelRight.Dock = System.Windows.Forms.DockStyle.Right;
            _panelRight.Location = new System.Drawing.Point(952, 0);
            _panelRight.Name = "_panelRight";
            _panelRight.Padding = new System.Windows.Forms.Padding(0, 16, 0, 0);
            _panelRight.Size = new System.Drawing.Size(312, 120);
            _panelRight.TabIndex = 11;
            // 
            // _panelPeriod
            // 
            _panelPeriod.Controls.Add(this._controlPeriodPicker);
            _panelPeriod.Dock = System.Windows.Forms.DockStyle.Fill;
            _panelPeriod.Location = new System.Drawing.Point(0, 16);
            _panelPeriod.Name = "_panelPeriod";
            _panelPeriod.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            _panelPeriod.Size = new System.Drawing.Size(312, 64);
            _panelPeriod.TabIndex = 16;
            // 
            // _controlPeriodPicker
            // 
            _controlPeriodPicker.AutoScroll = true;
            _controlPeriodPicker.AutoSelect = true;
            _controlPeriodPicker.Begin = null;
            _controlPeriodPicker.DatePeriod = null;
            _controlPeriodPicker.Dock = System.Windows.Forms.DockStyle.Top;
            _controlPeriodPicker.End = null;
            _controlPeriodPicker.LabelWidth = 96;
            _controlPeriodPicker.Location = new System.Drawing.Point(8, 0);
            _controlPeriodPicker.Name = "_controlPeriodPicker";
            _controlPeriodPicker.Size = new System.Drawing.Size(296, 84);
            _controlPeriodPicker.TabIndex = 1;
            _controlPeriodPicker.Changed += new System.EventHandler(this._controlPeriodPicker_Changed);
            // 
            // _panelButtons
            // 
            _panelButtons.Controls.Add(this._flowLayoutPanel);
            _panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            _panelButtons.Location = new System.Drawing.Point(0, 80);
            _panelButtons.Name = "_panelButtons";
            _panelButtons.Padding = new System.Windows.Forms.Padding(0, 4, 4, 4);
            _panelButtons.Size = new System.Drawing.Size(312, 40);
            _panelButtons.TabIndex = 15;
            // 
            // _flowLayoutPanel
            // 
            _flowLayoutPanel.Controls.Add(this._buttonExecute);
            _flowLayoutPanel.Controls.Add(this._buttonExport);
            _flowLayoutPanel.Controls.Add(this._buttonPrint);
            _flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            _flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            _flowLayoutPanel.Location = new System.Drawing.Point(0, 4);
            _flowLayoutPanel.Name = "_flowLayoutPanel";
            _flowLayoutPanel.Size = new System.Drawing.Size(308, 32);
            _flowLayoutPanel.TabIndex = 2;
            // 
            // _buttonExecute
            // 
            _buttonExecute.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            _buttonExecute.DialogResult = System.Windows.Forms.DialogResult.OK;
            _buttonExecute.Enabled = false;
            _buttonExecute.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _buttonExecute.Location = new System.Drawing.Point(209, 3);
            _buttonExecute.Name = "_buttonExecute";
            _buttonExecute.Size = new System.Drawing.Size(96, 24);
            _buttonExecute.TabIndex = 2;
            _buttonExecute.Text = "Auswerten";
            _buttonExecute.Click += new System.EventHandler(this._buttonExecute_Click);
            // 
            // _buttonExport
            // 
            _buttonExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            _buttonExport.Enabled = false;
            _buttonExport.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _buttonExport.Location = new System.Drawing.Point(107, 3);
            _buttonExport.Name = "_buttonExport";
            _buttonExport.Size = new System.Drawing.Size(96, 24);
            _buttonExport.TabIndex = 1;
            _buttonExport.Text = "Exportieren";
            _buttonExport.Click += new System.EventHandler(this._buttonExport_Click);
            // 
            // _buttonPrint
            // 
            _buttonPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            _buttonPrint.Enabled = false;
            _buttonPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
            _buttonPrint.Location = new System.Drawing.Point(5, 3);
            _buttonPrint.Name = "_buttonPrint";
            _buttonPrint.Size = new System.Drawing.Size(96, 24);
            _buttonPrint.TabIndex = 0;
            _buttonPrint.Text = "Drucken";
            _buttonPrint.Click += new System.EventHandler(this._buttonPrint_Click);
            // 
            // _panelBottom
            // 
            _panelBottom.Controls.Add(this._toolStripContainer);
            _panelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            _panelBottom.Location = new System.Drawing.Point(0, 120);
            _panelBottom.Name = "_panelBottom";
            _panelBottom.Padding = new System.Windows.Forms.Padding(8, 0, 8, 8);
            _panelBottom.Size = new System.Drawing.Size(1264, 539);
            _panelBottom.TabIndex = 15;
            // 
            // _toolStripContainer
            // 
            _toolStripContainer.ContentPanel.Controls.Add(this._controlExpenditure);
            _toolStripContainer.ContentPanel.Size = new System.Drawing.Size(1248, 506);
            _toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            _toolStripContainer.Location = new System.Drawing.Point(8, 0);
            _toolStripContainer.Name = "_toolStripContainer";
            _toolStripContainer.Size = new System.Drawing.Size(1248, 531);
            _toolStripContainer.TabIndex = 1;
            _toolStripContainer.Text = "toolStripContainer1";
            // 
            // _toolStripContainer.TopToolStripPanel
            // 
            _toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripManagementFormUserSettings);
            _toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripColumnVisibility);
            _toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripExpandAndCollapseAll);
            _toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripGrouping);
            _toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripCancelation);
            _toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripCompressed);
            _toolStripContainer.TopToolStripPanel.Controls.Add(this._toolStripCompensationVisibility);
            // 
            // _controlExpenditure
            // 
            _controlExpenditure.ColumnProxiesCreated = false;
            _controlExpenditure.ColumnsWidth = ((Dictionary<string, int>)(resources.GetObject("_controlExpenditure.ColumnsWidth"))) ?? new Dictionary<string, int>();
            _controlExpenditure.CompensationVisibility = CompensationVisibility.NotCleared;
            _controlExpenditure.ContextMain = null;
            _controlExpenditure.DefaultAccountingUnit = null;
            _controlExpenditure.DefaultContextMenuStrip = null;
            _controlExpenditure.Dock = System.Windows.Forms.DockStyle.Fill;
            _controlExpenditure.Grouping = Grouping.Standard;
            _controlExpenditure.Location = new System.Drawing.Point(0, 0);
            _controlExpenditure.Margin = new System.Windows.Forms.Padding(6);
            _controlExpenditure.Name = "_controlExpenditure";
            _controlExpenditure.ShowCancelation = false;
            _controlExpenditure.ShowCompressed = false;
            _controlExpenditure.Size = new System.Drawing.Size(1248, 506);
            _controlExpenditure.StrikeoutCancelation = false;
            _controlExpenditure.TabIndex = 4;
            _controlExpenditure.Tag = "Control A";
            _controlExpenditure.VisibleColumns = new string[] {
        "ColumnNumber",
        "ColumnName",
        "ColumnAccountingDate",
        "ColumnDocumentDate",
        "ColumnDocumentNumber",
        "ColumnAccountingCircleText",
        "ColumnAccountTypeNumber",
        "ColumnAccountNumber",
        "ColumnAccountName",
        "ColumnContraAccountTypeNumber",
        "ColumnContraAccountNumber",
        "ColumnContraAccountName",
        "ColumnDebit",
        "ColumnCredit",
        "ColumnAccountingText",
        "ColumnMemo"};
            // 
            // _toolStripManagementFormUserSettings
            // 
            _toolStripManagementFormUserSettings.Dock = System.Windows.Forms.DockStyle.None;
            _toolStripManagementFormUserSettings.Location = new System.Drawing.Point(3, 0);
            _toolStripManagementFormUserSettings.Name = "_toolStripManagementFormUserSettings";
            _toolStripManagementFormUserSettings.Size = new System.Drawing.Size(85, 25);
            _toolStripManagementFormUserSettings.TabIndex = 7;
            // 
            // _toolStripColumnVisibility
            // 

            _toolStripColumnVisibility.ControlColumnVisibility = _controlExpenditure;
            _toolStripColumnVisibility.Dock = System.Windows.Forms.DockStyle.None;
            _toolStripColumnVisibility.Location = new System.Drawing.Point(88, 0);
            _toolStripColumnVisibility.Name = "_toolStripColumnVisibility";
            _toolStripColumnVisibility.Size = new System.Drawing.Size(71, 25);
            _toolStripColumnVisibility.TabIndex = 0;
            // 
            // _toolStripExpandAndCollapseAll
            // 
            _toolStripExpandAndCollapseAll.ControlExpandAndCollapseAll = _controlExpenditure;
            _toolStripExpandAndCollapseAll.Dock = System.Windows.Forms.DockStyle.None;
            _toolStripExpandAndCollapseAll.Location = new System.Drawing.Point(159, 0);
            _toolStripExpandAndCollapseAll.Name = "_toolStripExpandAndCollapseAll";
            _toolStripExpandAndCollapseAll.Size = new System.Drawing.Size(58, 25);
            _toolStripExpandAndCollapseAll.TabIndex = 1;
            // 
            // _toolStripGrouping
            // 
            _toolStripGrouping.Control = _controlExpenditure;
            _toolStripGrouping.Dock = System.Windows.Forms.DockStyle.None;
            _toolStripGrouping.Location = new System.Drawing.Point(219, 0);
            _toolStripGrouping.Name = "_toolStripGrouping";
            _toolStripGrouping.Size = new System.Drawing.Size(99, 25);
            _toolStripGrouping.TabIndex = 6;
            // 
            // _toolStripCancelation
            // 
            _toolStripCancelation.Control = _controlExpenditure;
            _toolStripCancelation.Dock = System.Windows.Forms.DockStyle.None;
            _toolStripCancelation.Location = new System.Drawing.Point(321, 0);
            _toolStripCancelation.Name = "_toolStripCancelation";
            _toolStripCancelation.Size = new System.Drawing.Size(144, 25);
            _toolStripCancelation.TabIndex = 5;
            // 
            // _toolStripCompressed
            // 
            _toolStripCompressed.Control = _controlExpenditure;
            _toolStripCompressed.Dock = System.Windows.Forms.DockStyle.None;
            _toolStripCompressed.Location = new System.Drawing.Point(466, 0);
            _toolStripCompressed.Name = "_toolStripCompressed";
            _toolStripCompressed.Size = new System.Drawing.Size(71, 25);
            _toolStripCompressed.TabIndex = 4;
            // 
            // _toolStripCompensationVisibility
            // 
            _toolStripCompensationVisibility.Control = _controlExpenditure;
            _toolStripCompensationVisibility.Dock = System.Windows.Forms.DockStyle.None;
            _toolStripCompensationVisibility.Location = new System.Drawing.Point(540, 0);
            _toolStripCompensationVisibility.Name = "_toolStripCompensationVisibility";
            _toolStripCompensationVisibility.Size = new System.Drawing.Size(391, 25);
            _toolStripCompensationVisibility.TabIndex = 2;
            // 
            // FormExpenditure
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1264, 681);
            this.Controls.Add(this._panelBottom);
            this.Controls.Add(this._panelTop);
            this.Name = "FormExpenditure";
            this.Text = "Verwendungsnachweis";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormExpenditure_FormClosed);
            this.Controls.SetChildIndex(this._panelTop, 0);
            this.Controls.SetChildIndex(this._panelBottom, 0);
            _panelTop.ResumeLayout(false);
            _panelLeft.ResumeLayout(false);
            _panelRight.ResumeLayout(false);
            _panelPeriod.ResumeLayout(false);
            _panelButtons.ResumeLayout(false);
            _flowLayoutPanel.ResumeLayout(false);
            _panelBottom.ResumeLayout(false);
            _toolStripContainer.ContentPanel.ResumeLayout(false);
            _toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            _toolStripContainer.TopToolStripPanel.PerformLayout();
            _toolStripContainer.ResumeLayout(false);
            _toolStripContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
