/*
 * A WinForms settings panel for expenditure reports that stacks an accounting circle selector
 * above two account filter combo boxes. Most public properties and the AddRange/Get/ToString
 * methods pass straight through to the selector. Selector events drive the filters: a new account
 * type refills the left filter from that type's set, and a new mandatory client refills the right
 * filter with the client's account types. Change events from all three child controls are
 * forwarded through the base class's OnChanged. The selector's preferred height resizes the first
 * table row, and this control then republishes its own PreferredHeight.
 */
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportExpenditure.Properties;
using LanvaVan.MelnoFen.Lib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Base.ReportExpenditure
{
    public class ControlSettingsExpenditure : ControlStandard
    {
        private IContainer components;
        private TableLayoutPanel _tableLayoutPanel;
        private Label _labelFilter;
        private ControlAccountingCircleSelector _controlSelector;
        private ControlComboBoxAccountTypeAccounts _controlFilterLeft;
        private ControlComboBoxAccountTypeAccounts _controlFilterRight;

        public ControlSettingsExpenditure()
        {
            // The designer must build the table before RecalculatePreferredHeight reads its
            // preferred height. PreferredHeight starts at 0, so any non-zero layout height raises
            // the change here, before outside handlers can be attached.
            InitializeComponent();
            RecalculatePreferredHeight();
        }

        #region Public-interface

        [Category("Layout")]
        public event EventHandler PreferredHeightChanged;


        public IAccountType AccountType
        {
            get { return _controlSelector.AccountType; }
            set { _controlSelector.AccountType = value; }
        }

        public IAccountingUnit AccountingUnit
        {
            get { return _controlSelector.AccountingUnit; }
            set { _controlSelector.AccountingUnit = value; }
        }

        public Assessment Assessment
        {
            get { return _controlSelector.Assessment; }
            set { _controlSelector.Assessment = value; }
        }

        /// <summary>
        /// ToList returns a new list on each read, so changing the returned list does not change
        /// the filter's selection.
        /// </summary>
        public List<IAccount> FilterLeft
        {
            get { return _controlFilterLeft.GetAccounts().ToList(); }
            set { _controlFilterLeft.SetAccounts(value); }
        }

        public List<IAccount> FilterRight
        {
            get { return _controlFilterRight.GetAccounts().ToList(); }
            set { _controlFilterRight.SetAccounts(value); }
        }

        public IMandatoryClient MandatoryClient
        {
            get { return _controlSelector.MandatoryClient; }
            set { _controlSelector.MandatoryClient = value; }
        }

        [Category("Layout")]
        public int PreferredHeight { get; private set; }

        public bool ShowAccountingUnit
        {
            get { return _controlSelector.ShowAccountingUnit; }
            set { _controlSelector.ShowAccountingUnit = value; }
        }

        public bool ShowAssessment
        {
            get { return _controlSelector.ShowAssessment; }
            set { _controlSelector.ShowAssessment = value; }
        }

        public bool ShowMandatoryClient
        {
            get { return _controlSelector.ShowMandatoryClient; }
            set { _controlSelector.ShowMandatoryClient = value; }
        }

        [DefaultValue(TransactionDataEnum.AccountingUnit)]
        public TransactionDataEnum TransactionData
        {
            get { return _controlSelector.TransactionData; }
            set { _controlSelector.TransactionData = value; }
        }


        public void AddRange(IEnumerable<Assessment> assessments)
        {
            _controlSelector.AddRange(assessments);
        }

        public void AddRange(IEnumerable<IMandatoryClient> mandatoryClients)
        {
            _controlSelector.AddRange(mandatoryClients);
        }

        public void AddRange(IEnumerable<IAccountingUnit> accountingUnits)
        {
            _controlSelector.AddRange(accountingUnits);
        }

        public IEnumerable<IAccountingUnit> GetAccountingUnits()
        {
            return _controlSelector.GetAccountingUnits();
        }

        public IEnumerable<Assessment> GetAssessments()
        {
            return _controlSelector.GetAssessments();
        }

        public IEnumerable<IMandatoryClient> GetMandatoryClients()
        {
            return _controlSelector.GetMandatoryClients();
        }

        /// <summary>
        /// Gives the grouping label text, a space and the account type, or an empty string when no
        /// account type is selected.
        /// </summary>
        public string ToStringGrouping()
        {
            return (AccountType != null) ? (Resources.TextGrouping + ' ' + AccountType) : string.Empty;
        }

        /// <summary>
        /// Both optional texts are forwarded unchanged, together with a fixed third argument of
        /// 300.
        /// </summary>
        public string ToStringSelection(string additionalBeforeTransationData = null, string additionalAfterTransationData = null)
        {
            return _controlSelector.ToStringSelection(additionalBeforeTransationData, additionalAfterTransationData, 300);
        }

        public string ToStringTransactionData()
        {
            return _controlSelector.ToStringTransactionData();
        }

        #endregion

        #region Interne Methoden

        private void OnPreferredHeightChanged()
        {
            PreferredHeightChanged?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(PreferredHeight));
        }

        /// <summary>
        /// Raises the change notifications only when the table's preferred height actually differs.
        /// Repeated layout passes that give the same height therefore stay silent.
        /// </summary>
        private void RecalculatePreferredHeight()
        {
            var height = _tableLayoutPanel.GetPreferredHeight(false);

            if (PreferredHeight != height)
            {
                PreferredHeight = height;
                OnPreferredHeightChanged();
            }
        }

        /// <summary>
        /// The old entries are cleared before anything is added. A null account type therefore
        /// leaves the left filter empty rather than stale.
        /// </summary>
        private void UpdateControlFilterLeft()
        {
            _controlFilterLeft.Clear();

            if (AccountType != null)
            {
                _controlFilterLeft.AddRange(AccountType.GetSet());
            }
        }

        /// <summary>
        /// Account types whose degree is OpenItem are left out. A null mandatory client leaves the
        /// right filter empty.
        /// </summary>
        private void UpdateControlFilterRight()
        {
            _controlFilterRight.Clear();

            if (MandatoryClient != null)
            {
                _controlFilterRight.AddRange(MandatoryClient.GetAvailableAccountTypes().Where(t => t.ToAccountDegree() != AccountDegree.OpenItem));
            }
        }

        /// <summary>
        /// Compares the selector's preferred height with the current height of the selector's table
        /// row. The float row height is truncated to int first: a row of 144F against a selector
        /// reporting 144 causes no layout work.
        /// </summary>
        private void UpdatePreferredHeight()
        {
            var index = _tableLayoutPanel.GetRow(_controlSelector);
            var rowStyle = _tableLayoutPanel.RowStyles[index];

            var heightPrevious = (int)rowStyle.Height;
            var heightPreferred = _controlSelector.PreferredHeight;

            if (heightPreferred != heightPrevious)
            {
                // The layout is suspended so that the row resize and the height recalculation
                // happen in one pass. ResumeLayout(true) then performs the pending layout.
                SuspendLayout();

                rowStyle.Height = heightPreferred;
                RecalculatePreferredHeight();

                ResumeLayout(true);
            }
        }

        #endregion

        #region Event-Handler

        /// <summary>
        /// When the filter's account type changes, any previously picked accounts are reset to an
        /// empty selection, because they belonged to the old type.
        /// </summary>
        private void _controlFilterLeft_AccountTypeChanged(object sender, EventArgs e)
        {
            _controlFilterLeft.SetAccounts(new List<IAccount>());
        }

        private void _controlFilterLeft_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void _controlFilterRight_AccountTypeChanged(object sender, EventArgs e)
        {
            _controlFilterRight.SetAccounts(new List<IAccount>());
        }

        private void _controlFilterRight_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        /// <summary>
        /// Only the left filter depends on the account type, and only the right filter depends on
        /// the mandatory client.
        /// </summary>
        private void _controlSelector_AccountTypeChanged(object sender, EventArgs e)
        {
            UpdateControlFilterLeft();
        }

        private void _controlSelector_MandatoryClientChanged(object sender, EventArgs e)
        {
            UpdateControlFilterRight();
        }

        private void _controlSelector_PreferredHeightChanged(object sender, EventArgs e)
        {
            UpdatePreferredHeight();
        }

        private void _control_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Column 0 is 108 wide, the same as every LabelWidth. Two 50% columns with an 8-pixel gap
        /// hold the two filters. Row 0 (144) holds the selector, which spans all four columns, and
        /// row 1 (24) holds the filters. Together the rows give the 168 total height.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this._tableLayoutPanel = new TableLayoutPanel();
            this._labelFilter = new Label();
            this._controlSelector = new ControlAccountingCircleSelector();
            this._controlFilterLeft = new ControlComboBoxAccountTypeAccounts();
            this._controlFilterRight = new ControlComboBoxAccountTypeAccounts();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // _tableLayoutPanel
            //
            this._tableLayoutPanel.ColumnCount = 4;
            this._tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 108F));
            this._tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this._tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8F));
            this._tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this._tableLayoutPanel.Controls.Add(this._labelFilter, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._controlSelector, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._controlFilterLeft, 1, 1);
            this._tableLayoutPanel.Controls.Add(this._controlFilterRight, 3, 1);
            this._tableLayoutPanel.Dock = DockStyle.Fill;
            this._tableLayoutPanel.Location = new Point(0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 2;
            this._tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 144F));
            this._tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            this._tableLayoutPanel.Size = new Size(608, 168);
            this._tableLayoutPanel.TabIndex = 0;
            //
            // _labelFilter
            //
            this._labelFilter.Dock = DockStyle.Top;
            this._labelFilter.Location = new Point(0, 144);
            this._labelFilter.Margin = new Padding(0, 0, 0, 4);
            this._labelFilter.Name = "_labelFilter";
            this._labelFilter.Size = new Size(108, 20);
            this._labelFilter.TabIndex = 1;
            this._labelFilter.Text = "Filter:";
            this._labelFilter.TextAlign = ContentAlignment.MiddleLeft;
            //
            // _controlSelector
            //
            this._controlSelector.Account = null;
            this._controlSelector.AccountDegree = AccountDegree.AccountType;
            this._controlSelector.AccountingUnit = null;
            this._controlSelector.AccountType = null;
            this._controlSelector.Assessment = null;
            this._controlSelector.AutoCreateMenuForContext = false;
            this._tableLayoutPanel.SetColumnSpan(this._controlSelector, 4);
            this._controlSelector.ContextMain = null;
            this._controlSelector.DefaultContextMenuStrip = null;
            this._controlSelector.Dock = DockStyle.Fill;
            this._controlSelector.DocumentType = null;
            this._controlSelector.LabelWidth = 108;
            this._controlSelector.Location = new Point(0, 0);
            this._controlSelector.MandatoryClient = null;
            this._controlSelector.Margin = new Padding(0);
            this._controlSelector.Name = "_controlSelector";
            this._controlSelector.ShowAccount = false;
            this._controlSelector.ShowAccountDegreeOpenItem = false;
            this._controlSelector.ShowDocumentType = false;
            this._controlSelector.ShowUser = false;
            this._controlSelector.Size = new Size(608, 144);
            this._controlSelector.TabIndex = 0;
            this._controlSelector.UserCreation = null;
            this._controlSelector.AccountTypeChanged += new EventHandler(this._controlSelector_AccountTypeChanged);
            this._controlSelector.MandatoryClientChanged += new EventHandler(this._controlSelector_MandatoryClientChanged);
            this._controlSelector.PreferredHeightChanged += new EventHandler(this._controlSelector_PreferredHeightChanged);
            this._controlSelector.Changed += new EventHandler(this._control_Changed);
            //
            // _controlFilterLeft
            //
            this._controlFilterLeft.AccountType = null;
            this._controlFilterLeft.AutoCreateMenuForContext = false;
            this._controlFilterLeft.ContextMain = null;
            this._controlFilterLeft.DefaultContextMenuStrip = null;
            this._controlFilterLeft.Dock = DockStyle.Fill;
            this._controlFilterLeft.LabelWidth = 108;
            this._controlFilterLeft.Location = new Point(108, 144);
            this._controlFilterLeft.Margin = new Padding(0);
            this._controlFilterLeft.Name = "_controlFilterLeft";
            this._controlFilterLeft.Size = new Size(246, 24);
            this._controlFilterLeft.TabIndex = 2;
            this._controlFilterLeft.AccountTypeChanged += new EventHandler(this._controlFilterLeft_AccountTypeChanged);
            this._controlFilterLeft.Changed += new EventHandler(this._controlFilterLeft_Changed);
            //
            // _controlFilterRight
            //
            this._controlFilterRight.AccountType = null;
            this._controlFilterRight.AutoCreateMenuForContext = false;
            this._controlFilterRight.ContextMain = null;
            this._controlFilterRight.DefaultContextMenuStrip = null;
            this._controlFilterRight.Dock = DockStyle.Fill;
            this._controlFilterRight.LabelWidth = 108;
            this._controlFilterRight.Location = new Point(362, 144);
            this._controlFilterRight.Margin = new Padding(0);
            this._controlFilterRight.Name = "_controlFilterRight";
            this._controlFilterRight.Size = new Size(246, 24);
            this._controlFilterRight.TabIndex = 3;
            this._controlFilterRight.AccountTypeChanged += new EventHandler(this._controlFilterRight_AccountTypeChanged);
            this._controlFilterRight.Changed += new EventHandler(this._controlFilterRight_Changed);
            //
            // ControlSettingsExpenditure
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.LabelWidth = 108;
            this.Name = "ControlSettingsExpenditure";
            this.Size = new Size(608, 168);
            this._tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
