/*
 * Shows an expenditure report as a collapsible tree in a C1FlexGrid and keeps the tree in step
 * with the control's display options. Set is the single entry point that builds the tree. It
 * clears the grid, copies the options onto the Expenditure data and caches column indices. It then
 * adds, for each main group, a group row, its accounting rows (optionally nested under
 * main-account subgroups and open items) and Σ/Δ sum rows, and finally the overall totals. Every
 * option setter calls Reset, which rebuilds from the stored data. Expanded state is tracked by
 * string keys in a NodesStateStorage and reapplied after each build. Collapsing a group moves its
 * net balance onto the group row.
 */
namespace LanvaVan.Base.ReportExpenditure {
    using C1.Win.C1FlexGrid;
    using JetBrains.Annotations;
    using LanvaVan.Base.Lib;
    using LanvaVan.MelnoFen.Lib;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public partial class ControlExpenditure : ControlStandard, 
        IControlGrouping, 
        INotifyPropertyChanged, 
        IControlCompensationVisibility, 
        ISettingCompressed, 
        ISettingColumns, 
        ISettingColumnsBase, 
        ISettingExpandAndCollapseAll, 
        ISettingCancelation, 
        ISimpleSearch,
        IControlDefaultAccountingUnit,
        IControlReportAccountingCircle {
        #region Constant and Static Fields

        /// <summary>
        /// Named grid styles applied to the different row kinds; each must exist in the grid's
        /// style collection or the Styles lookups return nothing usable.
        /// </summary>
        const string _STYLE_ACCOUNT = "Subtotal0";

        const string _STYLE_ACCOUNTING_CANCELED = "AccountingCanceled";

        const string _STYLE_ACCOUNTING_INCONCLUSIVE = "AccountingInconclusive";

        const string _STYLE_OPEN_ITEM = "OpenItemAccount";

        const string _STYLE_OPEN_ITEM_ACCOUNTING = "OpenItemAccounting";

        const string _STYLE_OPEN_ITEM_ACCOUNTING_CANCELED = "OpenItemAccountingCanceled";

        const string _STYLE_OPEN_ITEM_SUM = "OpenItemSum";

        const string _STYLE_SUM = "Subtotal1";
        #endregion

        #region Fields

        /// <summary>
        /// Grid columns added by AddRange, mapped to the proxies that fill their cells through
        /// SetDataDynamicColumns on every build.
        /// </summary>
        readonly Dictionary<Column, ReportColumnProxy> _dynamicColumns = new Dictionary<Column, ReportColumnProxy>();

        /// <summary>
        /// Links each grid row created during a build to the ExpenditureRow holding its values;
        /// GetDisplayed, GetRow and GetSumRow read through this map, and Clear empties it together
        /// with the grid rows.
        /// </summary>
        readonly Dictionary<Row, ExpenditureRow> _rows = new Dictionary<Row, ExpenditureRow>();

        /// <summary>
        /// Remembers which nodes are expanded, seeded from the saved Expanded setting; rows
        /// register a string key and their current row index while they are built.
        /// </summary>
        readonly NodesStateStorage _storage = new NodesStateStorage(Properties.Settings.Default.Expanded);

        CompensationVisibility _compensationVisibility;

        Expenditure _data;

        Grouping _grouping;

        /// <summary>
        /// Column indices cached by SetColumnIndices at the start of every Set, so the many SetData
        /// calls avoid name lookups; they are only valid after the first Set.
        /// </summary>
        int _indexAccountName;

        int _indexAccountNumber;

        int _indexAccountTypeName;

        int _indexAccountTypeNumber;

        int _indexAccountingDate;

        int _indexAccountingRemark;

        int _indexAccountingText;

        int _indexContraAccountName;

        int _indexContraAccountNumber;

        int _indexContraAccountTypeName;

        int _indexContraAccountTypeNumber;

        int _indexCreationTime;

        int _indexCreationUserLogin;

        int _indexCreationUserName;

        int _indexCredit;

        int _indexDebit;

        int _indexDocumentDateClearing;

        int _indexDocumentDateOrigin;

        int _indexDocumentNumber;

        int _indexGroupNumber;

        int _indexJournalNumber;

        int _indexMemo;

        bool _showCancelation;

        bool _showCompressed;

        bool _strikeoutCancelation;
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlExpenditure" /> class.
        /// </summary>
        public ControlExpenditure() {
            this.InitializeComponent();
            // Needs InitializeComponent first because it writes through the grid; at this point no
            // dynamic columns exist yet, so only the fixed toggable columns are made visible.
            this.VisibleColumns = this.ToggableColumns.ToArray();

            this._grid.InitCaptions();
            // Lets the search component call back into Search on this control.
            this._componentSearch.SimpleSearch = this;
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Raised once per main group during Set with a percentage from 1 to 100.
        /// </summary>
        public event EventHandler<TypedEventArgs<int>> ProgressChanged;

        public event EventHandler ToggleableColumnsChanged;

        public event EventHandler VisibleColumnsChanged;
        #endregion

        #region Public Properties


        public bool ColumnProxiesCreated { get; set; }

        /// <summary>
        /// Names of all grid columns in their grid order, fixed and dynamic alike.
        /// </summary>
        public string[] Columns { get { return this._grid.Cols.OfType<Column>().Select(c => c.Name).ToArray(); } }

        /// <summary>
        /// Gets or sets the columns width.
        /// </summary>
        /// <value>
        /// The columns width.
        /// </value>
        public Dictionary<string, int> ColumnsWidth {
            // Reports WidthDisplay per column name; the setter below skips names the grid does not
            // contain, so settings saved before a column was removed do no harm.
            get { return this._grid.Cols.OfType<Column>().ToDictionary(col => col.Name, col => col.WidthDisplay); }
            set {
                foreach (var c in value.Where(keyValuePair => this._grid.Cols.Contains(keyValuePair.Key)))
                    this._grid.Cols[c.Key].WidthDisplay = c.Value;
            }
        }

        /// <summary>
        /// Get or sets the value of compensation visibility.
        /// </summary>
        /// <value>
        /// The compensation visibility.
        /// </value>
        public CompensationVisibility CompensationVisibility {
            get { return this._compensationVisibility; }

            // This setter and those of Grouping, ShowCancelation, ShowCompressed and
            // StrikeoutCancelation share one rule: only a real change notifies listeners and
            // triggers Reset, which rebuilds the whole tree from the current data, so assigning
            // the same value costs nothing.
            set {
                if (this._compensationVisibility != value) {
                    this._compensationVisibility = value;
                    this.OnPropertyChanged("CompensationVisibility");
                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Must be set before Set is called, because Set reads its NumberFormatInfo for the debit
        /// and credit column formats.
        /// </summary>
        public IAccountingUnit DefaultAccountingUnit { get; set; }

        /// <summary>
        /// Gets the dynamic columns.
        /// </summary>
        /// <value>
        /// The dynamic columns.
        /// </value>
        public Dictionary<Column, ReportColumnProxy> DynamicColumns { get { return this._dynamicColumns; } }

        /// <summary>
        /// Gets or sets the value of grouping.
        /// </summary>
        /// <value>
        /// The grouping.
        /// </value>
        public Grouping Grouping {
            get { return this._grouping; }

            set {
                if (this._grouping != value) {
                    this._grouping = value;
                    this.OnPropertyChanged("Grouping");
                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether cancelled items are shown.
        /// </summary>
        /// <value>
        /// <c>true</c> if cancelled items are shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowCancelation {
            get { return this._showCancelation; }

            set {
                if (this._showCancelation != value) {
                    this._showCancelation = value;
                    this.OnPropertyChanged("ShowCancelation");
                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show compressed].
        /// </summary>
        /// <value><c>true</c> if [show compressed]; otherwise, <c>false</c>.</value>
        public bool ShowCompressed {
            get { return this._showCompressed; }

            set {
                if (this._showCompressed != value) {
                    this._showCompressed = value;
                    this.OnPropertyChanged("ShowCompressed");
                    this.Reset();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [strikeout cancelation].
        /// </summary>
        /// <value><c>true</c> if [strikeout cancelation]; otherwise, <c>false</c>.</value>
        public bool StrikeoutCancelation {
            get { return this._strikeoutCancelation; }

            set {
                if (this._strikeoutCancelation != value) {
                    this._strikeoutCancelation = value;
                    this.OnPropertyChanged("StrikeoutCancelation");
                    this.Reset();
                }
            }
        }


        /// <summary>
        /// The fixed toggable names plus every dynamic column name, sorted by the columns' current
        /// position in the grid. Each name must exist in the grid, since the sort indexes Cols by
        /// name.
        /// </summary>
        public string[] ToggableColumns {
            get {
                return
                    new[] {
                        "ColumnAccountName", 
                        "ColumnAccountNumber", 
                        "ColumnAccountTypeName", 
                        "ColumnAccountTypeNumber", 
                        "ColumnContraAccountName", 
                        "ColumnContraAccountNumber", 
                        "ColumnContraAccountTypeName", 
                        "ColumnContraAccountTypeNumber", 
                        "ColumnAccountingDate", 
                        "ColumnAccountingText", 
                        "ColumnAccountingCircleText", 
                        "ColumnCreationTime", 
                        "ColumnCreationUserLogin", 
                        "ColumnCreationUserName", 
                        "ColumnCredit", 
                        "ColumnDebit", 
                        "ColumnClearingDate", 
                        "ColumnDocumentDate", 
                        "ColumnDocumentNumber", 
                        "ColumnJournal", 
                        "ColumnMemo"
                    }.Concat(this._dynamicColumns.Select(dc => dc.Key.Name)).OrderBy(n => this._grid.Cols[n].Index).ToArray();
            }
        }

        /// <summary>
        /// Assigning visibility passes ToggableColumns along, so the grid helper can leave
        /// non-toggable columns alone; listeners are then told through VisibleColumnsChanged.
        /// </summary>
        public string[] VisibleColumns { get { return this._grid.GetVisibleColumnNames().ToArray(); } set { this._grid.SetVisibleColumnsByName(value, this.ToggableColumns); this.OnVisibleColumnsChanged(EventArgs.Empty); } }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Adds proxy columns to grid.
        /// </summary>
        /// <param name="proxies">The proxies.</param>
        public void AddRange(ReportColumnProxy[] proxies) {
            // Both a null array and an empty array are rejected before any column is added.
            Condition.ArgumentIsNotNull(proxies, "proxies");
            Condition.ArgumentsAreNotEmpty(proxies, "proxies", "");

            // Proxies without SupportDocumentExport are skipped and get no column; each accepted
            // proxy gets its own new grid column registered in the dynamic map.
            foreach (var column in proxies.Where(p => p.SupportDocumentExport)) {
                var dynColumn = this._grid.AddColumn(column);
                this._dynamicColumns.Add(dynColumn, column);
            }
            // Raised even when every proxy was filtered out, so listeners re-read ToggableColumns.
            this.OnToggleableColumnsChanged();
        }

        /// <summary>
        /// The base control starts updating before the grid, and EndUpdate undoes them in reverse
        /// order so the calls nest.
        /// </summary>
        public override void BeginUpdate() {
            base.BeginUpdate();
            this._grid.BeginUpdate();
        }

        public void Clear() {
            // Keeps only the fixed header rows; all report rows are dropped.
            this._grid.Rows.Count = this._grid.Rows.Fixed;
            this._rows.Clear();
            // After Clear, Reset does nothing until Set is called again, because it only rebuilds
            // when data is present.
            this._data = null;
            // The storage is emptied too; rows register their keys again while the next build
            // runs.
            this._storage.Clear();
        }

        [UsedImplicitly]
        public void CollapseAll() {
            // Recurses through each top-level node and its whole subtree. CollapseAll below does
            // the same with Expanded set to false.
            foreach (var node in this._grid.Nodes) {
                Collapse(node);
            }
        }

        public override void EndUpdate() {
            this._grid.EndUpdate();
            base.EndUpdate();
        }

        [UsedImplicitly]
        public void ExpandAll() {
            foreach (var node in this._grid.Nodes) {
                Expand(node);
            }
        }

        public string GetCaption(string columnName) {
            return this._grid.GetCaption(columnName);
        }

        [UsedImplicitly]
        public List<object> GetCollapsed() {
            // Collects the UserData of every collapsed node, the collapsed top-level nodes first,
            // then those inside each node's subtree.
            return GetCollapsed(this._grid.Nodes).ToList();
        }


        /// <summary>
        /// Gets the <see cref="Expenditure"/> data.
        /// </summary>
        /// <returns>The <see cref="Expenditure"/> data.</returns>
        public Expenditure GetData() {
            return this._data;
        }

        /// <summary>
        /// Gets the displayed rows in grid.
        /// </summary>
        /// <returns>The displayed rows in grid.</returns>
        public List<ExpenditureRow> GetDisplayed() {
            // Only rows registered in the map are returned, which are group, accounting and sum
            // rows; open-item rows and their children are never added. A row hidden inside a
            // collapsed parent counts as not displayed.
            return this._rows.Where(p => p.Key.IsVisible).Select(p => p.Value).ToList();
        }


        /// <summary>
        /// Searches the grid for the specified text.
        /// </summary>
        /// <param name="text">The text to search.</param>
        /// <returns><c>true</c>, if text was found; <c>false</c>, otherwise.</returns>
        public bool Search(string text) {
            // Delegates to the grid extension; the search component reaches this method through
            // ISimpleSearch.
            return this._grid.Search(text);
        }

        public void Set(Expenditure data) {
            Condition.ArgumentIsNotNull(data, "data");

            // Clear sets _data to null, so the data is stored again right after; Reset passes the
            // stored data here and relies on this.
            this.Clear();
            this._data = data;
            // The display options are copied onto the data before GetMainGroups is asked for
            // groups, so the groups reflect the current settings.
            this._data.ShowCancelation = this.ShowCancelation;
            this._data.ShowCompressed = this.ShowCompressed;
            this._data.CompensationVisibility = this.CompensationVisibility;
            this._data.Grouping = this.Grouping;

            // Column indices are refreshed on every build because columns may have been added or
            // moved since the last one.
            this.SetColumnIndices();

            var format = Util.GetCurrencyFormat(this.DefaultAccountingUnit.NumberFormatInfo);            
            this._grid.Cols["ColumnCredit"].Format = format;
            this._grid.Cols["ColumnDebit"].Format = format;            

            // Progress is i*100/count: with 4 groups the events carry 25, 50, 75 and 100. With no
            // groups the loop never runs, so the division is never done.
            var i = 1;
            // BeginIgnore and EndIgnore bracket the whole build and RestoreSettings, so the
            // storage sees the collapses and expansions of the build as one batch.
            this._storage.BeginIgnore();
            var groups = data.GetMainGroups();
            foreach (var expenditureGroup in groups) {
                this.OnProgressChanged(i++ * 100 / groups.Count);
                var groupRow = this.CreateMainGroupRow(expenditureGroup);
                this.CreateGroupAccountings(expenditureGroup, groupRow);
            }
            // The overall Σ and Δ rows are appended after all groups, at the very bottom of the
            // grid.
            this.CreateOverallRows();

            // Must run after every row has registered its storage key, since it expands rows by
            // the indices the storage holds.
            this.RestoreSettings();
            this._storage.EndIgnore();
        }
        #endregion

        #region Methods

        void _grid_AfterCollapse(object sender, RowColEventArgs e) {
            // The sum row is updated first, then the node state is recorded. The grid raises this
            // event when a node is expanded as well as when it is collapsed, and both helpers
            // check Collapsed to tell the two apart.
            this.UpdateSumRow(e);
            this.UpdateNodeStateStorage(e);
        }

        void _grid_SelChange(object sender, EventArgs e) {
            this.UpdateContext();
        }

        /// <summary>
        /// Adds one child row for an accounting inside an open item, taking its details from the
        /// owning accounting circle and its amount and accounts from the row account.
        /// </summary>
        void AddOpenItemAccounting(AccountingRowAccount rowOpenItem) {
            var accountingCircleRow = GetAccountingCircleRow(rowOpenItem);
            var accountingCircle = accountingCircleRow.AccountingCircle;
            var accountingRow = this._grid.Rows.Add();
            accountingRow.IsNode = true;
            // Placed at outline level 3 under the current grouping, one below the open-item row
            // built at level 2.
            accountingRow.Node.Level = GroupingExtension.GetOutlineLevel(Grouping, 3);
            accountingRow.UserData = rowOpenItem;
            // The cancelled style is used only when the circle is a cancellation and strikeout is
            // switched on; otherwise the plain open-item accounting style applies.
            if (accountingCircle.IsCancelation && this.StrikeoutCancelation)
                accountingRow.Style = this._grid.Styles[_STYLE_OPEN_ITEM_ACCOUNTING_CANCELED];
            else
                accountingRow.Style = this._grid.Styles[_STYLE_OPEN_ITEM_ACCOUNTING];
            // Circles not yet persisted get a tint: green and blue drop by 10 and stop at 0, so
            // white (255,255,255) becomes (255,245,245). The style is cloned first so that the
            // shared named style keeps its colour.
            if (accountingCircle.IsPersisted == false) {
                var style = accountingRow.Style.Clone();
                style.BackColor = Color.FromArgb(accountingRow.Style.BackColor.R, Math.Max(accountingRow.Style.BackColor.G - 10, 0), Math.Max(accountingRow.Style.BackColor.B - 10, 0));
                accountingRow.Style = style;
            }

            var indexAccountingRow = accountingRow.Index;
            this._grid.SetData(indexAccountingRow, this._indexAccountingDate, accountingCircle.AccountingDate);
            // ReSharper disable once PossibleInvalidOperationException
            this._grid.SetData(indexAccountingRow, this._indexAccountingRemark, rowOpenItem.Text);
            this._grid.SetData(indexAccountingRow, this._indexAccountingText, accountingCircle.Text);
            this._grid.SetData(indexAccountingRow, this._indexCreationTime, accountingCircle.TimeCreation);
            this._grid.SetData(indexAccountingRow, this._indexCreationUserLogin, accountingCircle.UserCreation.Login);
            this._grid.SetData(indexAccountingRow, this._indexCreationUserName, accountingCircle.UserCreation.Name);
            // ReSharper disable once PossibleInvalidOperationException
            this._grid.SetData(indexAccountingRow, (int)rowOpenItem.Side == -1 ? this._indexCredit : this._indexDebit, rowOpenItem.Amount);
            this._grid.SetData(indexAccountingRow, this._indexDocumentDateOrigin, accountingCircle.DocumentDate);
            this._grid.SetData(indexAccountingRow, this._indexDocumentNumber, accountingCircle.DocumentNumber);
            this._grid.SetData(indexAccountingRow, this._indexJournalNumber, accountingCircleRow.Journal);
            this._grid.SetData(indexAccountingRow, this._indexMemo, accountingCircle.Memo);
            this._grid.SetData(indexAccountingRow, this._indexAccountTypeNumber, rowOpenItem.Account.Type.Number);
            this._grid.SetData(indexAccountingRow, this._indexAccountTypeName, rowOpenItem.Account.Type.Name);
            this._grid.SetData(indexAccountingRow, this._indexAccountNumber, rowOpenItem.Account.Number);
            this._grid.SetData(indexAccountingRow, this._indexAccountName, rowOpenItem.Account.Name);
            this._grid.SetData(indexAccountingRow, this._indexContraAccountTypeNumber, rowOpenItem.Contra.Account.Type.Number);
            this._grid.SetData(indexAccountingRow, this._indexContraAccountTypeName, rowOpenItem.Contra.Account.Type.Name);
            this._grid.SetData(indexAccountingRow, this._indexContraAccountNumber, rowOpenItem.Contra.Account.Number);
            this._grid.SetData(indexAccountingRow, this._indexContraAccountName, rowOpenItem.Contra.Account.Name);
            // Dynamic columns read their values from the accounting circle.
            this._grid.SetDataDynamicColumns(this._dynamicColumns, indexAccountingRow, accountingCircle);
        }

        /// <summary>
        /// Recursive; every descendant node is set too, not only the direct children. Expand below
        /// works the same way.
        /// </summary>
        static void Collapse(Node node) {
            node.Expanded = false;
            foreach (var subNode in node.Nodes) {
                Collapse(subNode);
            }
        }

        static void Expand(Node node) {
            node.Expanded = true;
            foreach (var subNode in node.Nodes) {
                Expand(subNode);
            }
        }
        #endregion

        void Grid_GridError(object sender, GridErrorEventArgs e) {}

        /// <summary>
        /// Adds one accounting row. It records an ExpenditureRow for it, fills its cells,
        /// optionally nests its open items, and registers its storage key.
        /// </summary>
        void CreateGroupAccountingRow(ExpenditureAccounting expenditureAccounting) {
            var groupRow = _grid.Rows.Add();
            var expenditureRow = new ExpenditureRow() {
                Account = expenditureAccounting.MainAccount,
                AccountingDate = expenditureAccounting.AccountingCircle.AccountingDate,
                AccountingText = expenditureAccounting.AccountingCircle.Text,
                Contras = expenditureAccounting.GetContraAccounts().Select(c => new AccountOption(c)).ToList(),
                TimeCreation = expenditureAccounting.AccountingCircle.TimeCreation,
                Credit = expenditureAccounting.Credit,
                Debit = expenditureAccounting.Debit,
                DocumentDateClearing = expenditureAccounting.ClearingDate,
                DocumentDateOrigin = expenditureAccounting.AccountingCircle.DocumentDate,
                DocumentNumber = expenditureAccounting.AccountingCircle.DocumentNumber,
                IsCancelation = expenditureAccounting.AccountingCircle.IsCancelation,
                Text = expenditureAccounting.Text,
                UserCreation = expenditureAccounting.AccountingCircle.UserCreation,
                Journal = expenditureAccounting.Journal,
                Memo = expenditureAccounting.AccountingCircle.Memo,
                IsGroupDetail = true,
                IsRealData = expenditureAccounting.AccountingCircle.IsPersisted,
                AccountNumber = expenditureAccounting.MainAccount.Number,
                AccountName = expenditureAccounting.MainAccount.Name,
                AccountTypeName = expenditureAccounting.MainAccount.Type.Name,
                AccountTypeNumber = expenditureAccounting.MainAccount.Type.Number,
                ContraAccountName = expenditureAccounting.ContraAccountName,
                ContraAccountNumber = expenditureAccounting.ContraAccountNumber,
                ContraAccountTypeName = expenditureAccounting.ContraAccountTypeName,
                ContraAccountTypeNumber = expenditureAccounting.ContraAccountTypeNumber,
                IsInconclusive = expenditureAccounting.IsInconclusive
            };
            this._rows.Add(groupRow, expenditureRow);
            var groupRowIndex = groupRow.Index;

            groupRow.IsNode = true;
            // The outline level comes from the grouping helper with base level 1, so it can shift
            // when main-account subgroups add a level.
            groupRow.Node.Level = GroupingExtension.GetOutlineLevel(Grouping, 1);
            groupRow.UserData = expenditureAccounting;
            // When no cancelled style is set, the row keeps the grid's default style; a
            // non-persisted row then gets the same tint through StyleNew, which creates a style
            // for this row alone.
            if (expenditureRow.IsCancelation && this.StrikeoutCancelation)
                groupRow.Style = this._grid.Styles[_STYLE_ACCOUNTING_CANCELED];
            if (expenditureRow.IsRealData == false)
                groupRow.StyleNew.BackColor = Color.FromArgb(groupRow.Style.BackColor.R, Math.Max(groupRow.Style.BackColor.G - 10, 0), Math.Max(groupRow.Style.BackColor.B - 10, 0));

            this._grid.SetData(groupRowIndex, this._indexAccountingDate, expenditureRow.AccountingDate);
            this._grid.SetData(groupRowIndex, this._indexAccountingRemark, expenditureRow.Text);
            this._grid.SetData(groupRowIndex, this._indexAccountingText, expenditureRow.AccountingText);
            this._grid.SetData(groupRowIndex, this._indexCreationTime, expenditureRow.TimeCreation);
            this._grid.SetData(groupRowIndex, this._indexCreationUserLogin, expenditureRow.UserCreation.Login);
            this._grid.SetData(groupRowIndex, this._indexCreationUserName, expenditureRow.UserCreation.Name);
            // As for open-item accountings, a side of -1 goes to credit and anything else to
            // debit.
            this._grid.SetData(groupRowIndex, (int)expenditureAccounting.Side == -1 ? this._indexCredit : this._indexDebit, expenditureAccounting.Amount);
            this._grid.SetData(groupRowIndex, this._indexDocumentDateOrigin, expenditureRow.DocumentDateOrigin);
            this._grid.SetData(groupRowIndex, this._indexDocumentNumber, expenditureRow.DocumentNumber);
            this._grid.SetData(groupRowIndex, this._indexJournalNumber, expenditureRow.Journal);
            this._grid.SetData(groupRowIndex, this._indexMemo, expenditureRow.Memo);
            this._grid.SetData(groupRowIndex, this._indexAccountTypeNumber, expenditureRow.AccountTypeNumber);
            this._grid.SetData(groupRowIndex, this._indexAccountTypeName, expenditureRow.AccountTypeName);
            this._grid.SetData(groupRowIndex, this._indexAccountNumber, expenditureRow.AccountNumber);
            this._grid.SetData(groupRowIndex, this._indexAccountName, expenditureRow.AccountName);
            this._grid.SetData(groupRowIndex, this._indexContraAccountTypeNumber, expenditureRow.ContraAccountTypeNumber);
            this._grid.SetData(groupRowIndex, this._indexContraAccountTypeName, expenditureRow.ContraAccountTypeName);
            this._grid.SetData(groupRowIndex, this._indexContraAccountNumber, expenditureRow.ContraAccountNumber);
            this._grid.SetData(groupRowIndex, this._indexContraAccountName, expenditureRow.ContraAccountName);
            this._grid.SetDataDynamicColumns(this._dynamicColumns, groupRowIndex, expenditureAccounting.AccountingCircle);

            // The key is "A" plus the Id of the first row account, so expanded state follows the
            // accounting rather than its row index. First throws if the accounting has no row
            // accounts.
            var storageKey = "A"
                             + expenditureAccounting.GetRowAccounts()
                                                    .First()
                                                    .Id;
            // Open items are nested only for groupings that include open-item details, ordered by
            // open item number; they share this accounting's key as their prefix.
            if (GroupingExtension.IsGroupingWithOpDetails(Grouping))
            foreach (var expenditureOpenItem in expenditureAccounting.GetOpenItems().OrderBy(op => op.OpenItem.Number)) {
                this.CreateOpenItemRow(expenditureRow, expenditureOpenItem, storageKey);
            }

            // The clearing date is written only when present, and the cell gets the inconclusive
            // style only when IsInconclusive is true.
            if (expenditureRow.DocumentDateClearing.HasValue) {
                groupRow[this._indexDocumentDateClearing] = expenditureRow.DocumentDateClearing.GetValueOrDefault();
                if (expenditureRow.IsInconclusive == true) {
                    var cellRange = this._grid.GetCellRange(groupRow.Index, this._grid.Cols[this._indexDocumentDateClearing].Index);
                    cellRange.Style = this._grid.Styles[_STYLE_ACCOUNTING_INCONCLUSIVE];
                }
            }

            this._storage.Add(storageKey, groupRowIndex);
            // Collapsed only after all children exist, so the node hides them; RestoreSettings may
            // expand it again later.
            groupRow.Node.Collapsed = true;
        }

        void CreateGroupAccountings(ExpenditureGroup mainGroup, Row parentRow) {
            // Groupings that split by main account get one subgroup per main account, each with
            // its own rows and sums; the other groupings list the accountings directly under the
            // main group.
            if (GroupingExtension.IsAdditionalByMainAccountGrouping(mainGroup.Grouping)) {
                foreach (var grouping in mainGroup.GetGroupsByMainAccount()) {
                    this.CreateGroupMainAccount(grouping.Key, mainGroup);
                }
            }
            else {
                this.CreateGroupAccountings(mainGroup.GetGroupAccountings().ToArray());
            }
            
            // The main group's Σ and Δ rows are added as the last children of its node, after all
            // accounting rows.
            this.CreateGroupSumRow(mainGroup, parentRow);
        }

        void CreateGroupAccountings(ExpenditureAccounting[] expenditureAccountings) {
            foreach (var expenditureAccounting  in expenditureAccountings) {
                this.CreateGroupAccountingRow(expenditureAccounting);
            }
        }

        void CreateGroupMainAccount(IMainAccount account, ExpenditureGroup expenditureGroup) {
            var subGroupRow = this.CreateMainAccountGroupRow(account, expenditureGroup);
            this.CreateGroupAccountings(expenditureGroup.GetGroupAccountings(account).ToArray());
            this.CreateGroupMainAccountSumRow(account, expenditureGroup, subGroupRow);
        }

        /// <summary>
        /// Adds the Σ row and the Δ balance row for one main account inside a group. The Δ row
        /// stays last, which GetSumRow relies on.
        /// </summary>
        void CreateGroupMainAccountSumRow(IMainAccount account, ExpenditureGroup expenditureGroup, Row groupRow) {
            var sumRow = groupRow.Node.AddNode(NodeTypeEnum.LastChild, null).Row;
            var debit = expenditureGroup.GetDebit(account);
            var credit = expenditureGroup.GetCredit(account);
            var expenditureRow = new ExpenditureRow() {
                IsGroupSum = true,
                Debit = debit,
                Credit = credit
            };
            this.FillSumRow(sumRow, expenditureRow);

            var sumAdjustedRow = groupRow.Node.AddNode(NodeTypeEnum.LastChild, null).Row;
            // Δ places the difference on the side that would balance the group. With debit 100 and
            // credit 40 it has Debit 0 and Credit 60; with debit 40 and credit 100 it has Debit 60
            // and Credit 0; with equal sums both are 0.
            var expenditureAdjustedRow = new ExpenditureRow() {
                IsGroupSum = true,
                Debit = debit <= credit ? credit - debit : 0,
                Credit = credit < debit ? debit - credit : 0
            };
            this._rows.Add(sumAdjustedRow, expenditureAdjustedRow);
            sumAdjustedRow[this._indexGroupNumber] = "Δ";
            // Debit shows when Credit is 0, so a balanced group shows 0 under debit and an empty
            // credit cell; otherwise only the credit cell is filled.
            sumAdjustedRow[this._indexDebit] = expenditureAdjustedRow.Credit == 0 ? (object) expenditureAdjustedRow.Debit : null;
            sumAdjustedRow[this._indexCredit] = expenditureAdjustedRow.Credit != 0 ? (object) expenditureAdjustedRow.Credit : null;
            sumAdjustedRow.Style = this._grid.Styles[_STYLE_SUM];
        }

        /// <summary>
        /// Same Σ and Δ construction as for a main account, using the whole group's debit and
        /// credit; UpdateSumRow later finds the Δ row as the node's last child.
        /// </summary>
        void CreateGroupSumRow(ExpenditureGroup expenditureGroup, Row groupRow) {
            var sumRow = groupRow.Node.AddNode(NodeTypeEnum.LastChild, null).Row;
            var expenditureRow = new ExpenditureRow() { IsGroupSum = true, Debit = expenditureGroup.Debit, Credit = expenditureGroup.Credit };
            this.FillSumRow(sumRow, expenditureRow);

            Row sumAdjustedRow = groupRow.Node.AddNode(NodeTypeEnum.LastChild, null).Row;
            var expenditureAdjustedRow = new ExpenditureRow() {
                IsGroupSum = true,
                Debit = expenditureGroup.Debit <= expenditureGroup.Credit ? expenditureGroup.Credit - expenditureGroup.Debit : 0,
                Credit = expenditureGroup.Credit < expenditureGroup.Debit ? expenditureGroup.Debit - expenditureGroup.Credit : 0
            };
            this._rows.Add(sumAdjustedRow, expenditureAdjustedRow);
            sumAdjustedRow[this._indexGroupNumber] = "Δ";
            sumAdjustedRow[this._indexDebit] = expenditureAdjustedRow.Credit == 0 ? (object) expenditureAdjustedRow.Debit : null;
            sumAdjustedRow[this._indexCredit] = expenditureAdjustedRow.Credit != 0 ? (object) expenditureAdjustedRow.Credit : null;
            sumAdjustedRow.Style = this._grid.Styles[_STYLE_SUM];
        }

        /// <summary>
        /// Subgroup header for one main account at fixed outline level 1; its key is "GMA" followed
        /// by the account's string form.
        /// </summary>
        Row CreateMainAccountGroupRow(IMainAccount account, ExpenditureGroup expenditureGroup) {
            var groupRow = this._grid.Rows.Add();
            groupRow.IsNode = true;
            groupRow.Node.Level = 1;
            groupRow.UserData = account;
            var expenditureRow = new ExpenditureRow() {
                Account = account,
                AccountNumber = account.Number,
                AccountName = account.Name,
                IsGroup = true,
                Debit = expenditureGroup.GetDebit(account),
                Credit = expenditureGroup.GetCredit(account),
            };
            this._rows.Add(groupRow, expenditureRow);

            var groupRowIndex = groupRow.Index;
            this._grid.SetData(groupRowIndex, this._indexGroupNumber, expenditureRow.AccountNumber);
            this._grid.SetData(groupRowIndex, "ColumnName", expenditureRow.AccountName);

            groupRow.Style = this._grid.Styles[_STYLE_ACCOUNT];
            this._storage.Add("GMA" + account,  groupRowIndex);
            groupRow.Node.Collapsed = true;
            return groupRow;
        }

        /// <summary>
        /// Top-level header row for a main group, with no level set. Its key is "G" plus the
        /// account Id, or "G" plus "NULL" when the group has no account, so all account-less groups
        /// share one key.
        /// </summary>
        Row CreateMainGroupRow(ExpenditureGroup expenditureGroup) {
            var groupRow = this._grid.Rows.Add();
            groupRow.IsNode = true;
            groupRow.UserData = expenditureGroup.AccountOption;
            var expenditureRow = new ExpenditureRow() {
                Account = expenditureGroup.AccountOption.Account,                
                AccountNumber = expenditureGroup.Number,
                AccountName = expenditureGroup.Name,
                IsGroup = true,
                Debit = expenditureGroup.Debit,
                Credit = expenditureGroup.Credit
            };
            this._rows.Add(groupRow, expenditureRow);

            var groupRowIndex = groupRow.Index;
            this._grid.SetData(groupRowIndex, this._indexGroupNumber, expenditureRow.AccountNumber);
            this._grid.SetData(groupRowIndex, "ColumnName", expenditureRow.AccountName);

            groupRow.Style = this._grid.Styles[_STYLE_ACCOUNT];
            this._storage.Add("G" + expenditureGroup.AccountOption.Account.GetIfNotNull(a => a.Id.ToString(), "NULL"),  groupRowIndex);
            groupRow.Node.Collapsed = true;
            return groupRow;
        }

        /// <summary>
        /// Builds an open-item node. The node row at level 2 shows number and name, and its
        /// children at level 3 are the accountings and a Σ row; a Δ row is added as its last child.
        /// The key is the parent accounting's key plus "OP" and the open item Id.
        /// </summary>
        void CreateOpenItemRow(ExpenditureRow r, ExpenditureOpenItem expenditureOpenItem, string key) {
            var groupRow = _grid.Rows.Add();
            int rowIndex = groupRow.Index;
            groupRow.IsNode = true;
            groupRow.Node.Level = GroupingExtension.GetOutlineLevel(Grouping, 2);
            groupRow.UserData = expenditureOpenItem.OpenItem;

            this._grid.SetData(rowIndex, this._indexGroupNumber, expenditureOpenItem.OpenItem.Number);
            // merge the "open item number" and "open item name" columns in the open item row
            _grid.MergedRanges.Add(_grid.GetCellRange(groupRow.Index, 1, groupRow.Index, _grid.Cols[_indexContraAccountName].Index));
            if (!String.IsNullOrEmpty(expenditureOpenItem.OpenItem.Name)) {
                this._grid.SetData(rowIndex, 1, expenditureOpenItem.OpenItem.Name);                
            }
            groupRow.Style = this._grid.Styles[_STYLE_OPEN_ITEM];

            foreach (var opRowAccount in expenditureOpenItem.GetDisplayRowAccounts()) {
                this.AddOpenItemAccounting(opRowAccount);
            }
            // The clearing date cell of the open-item row receives the parent accounting's
            // document date.
            groupRow[this._indexDocumentDateClearing] = r.DocumentDateOrigin;

            var sumGroupRow = _grid.Rows.Add();
            int sumRowIndex = sumGroupRow.Index;
            sumGroupRow.IsNode = true;
            sumGroupRow.Node.Level = GroupingExtension.GetOutlineLevel(Grouping, 3);
            this._grid.SetData(sumRowIndex, this._indexGroupNumber, "Σ");
            this._grid.SetData(sumRowIndex, this._indexDebit, expenditureOpenItem.Debit);
            this._grid.SetData(sumRowIndex, this._indexCredit, expenditureOpenItem.Credit);
            sumGroupRow.Style = this._grid.Styles[_STYLE_OPEN_ITEM_SUM];
            sumGroupRow.Style.MergeWith(this._grid.Styles[_STYLE_OPEN_ITEM_ACCOUNTING]);
            // The open-item row itself also shows the Σ debit and credit.
            this._grid.SetData(rowIndex, this._indexDebit, expenditureOpenItem.Debit);
            this._grid.SetData(rowIndex, this._indexCredit, expenditureOpenItem.Credit);
            var sumAdjustedGroupRow = groupRow.Node.AddNode(NodeTypeEnum.LastChild, null).Row;
            var sumAdjustedRowIndex = sumAdjustedGroupRow.Index;
            // Same balancing rule as the group Δ rows: with debit 30 and credit 80, balanceSum is
            // 50 and balanceSumAdjust 0, so 50 appears under debit.
            var balanceSum = expenditureOpenItem.Debit <= expenditureOpenItem.Credit ? expenditureOpenItem.Credit - expenditureOpenItem.Debit : 0;
            var balanceSumAdjust = expenditureOpenItem.Credit < expenditureOpenItem.Debit ? expenditureOpenItem.Debit - expenditureOpenItem.Credit : 0;
            this._grid.SetData(sumAdjustedRowIndex, this._indexGroupNumber, "Δ");
            this._grid.SetData(sumAdjustedRowIndex, this._indexDebit, balanceSumAdjust == 0 ? (object) balanceSum : null);
            this._grid.SetData(sumAdjustedRowIndex, this._indexCredit, balanceSumAdjust != 0 ? (object) balanceSumAdjust : null);
            sumAdjustedGroupRow.Style = this._grid.Styles[_STYLE_OPEN_ITEM_SUM];
            sumAdjustedGroupRow.Style.MergeWith(this._grid.Styles[_STYLE_OPEN_ITEM_ACCOUNTING]);

            this._storage.Add(key + "OP" + expenditureOpenItem.OpenItem.Id, rowIndex);
            groupRow.Node.Collapsed = true;
        }

        void CreateOverallRows() {
            // The overall Σ row is added first, then the Δ row below it.
            this.CreateOverallSumRow();
            this.CreateOverallSubtotalRow();
        }

        void CreateOverallSubtotalRow() {
            var groupRow = this._grid.Rows.Add();
            groupRow.IsNode = true;
            // The overall Δ values come directly from the data's subtotal methods rather than
            // being computed from the sums here; they use the same
            // show-debit-only-when-credit-is-zero rule.
            var expenditureRow = new ExpenditureRow() {
                IsGroupSum = true,
                Debit = this._data.GetOverallDebitSubtotal(),
                Credit = this._data.GetOverallCreditSubtotal()
            };
            this._rows.Add(groupRow, expenditureRow);
            groupRow[this._indexGroupNumber] = "Δ";
            groupRow[this._indexDebit] = expenditureRow.Credit == 0 ? (object) expenditureRow.Debit : null;
            groupRow[this._indexCredit] = expenditureRow.Credit != 0 ? (object) expenditureRow.Credit : null;
            groupRow.Style = this._grid.Styles[_STYLE_SUM];
        }

        void CreateOverallSumRow() {
            var groupRow = this._grid.Rows.Add();
            groupRow.IsNode = true;
            var expenditureRow = new ExpenditureRow() { IsGroupSum = true, Debit = this._data.GetOverallDebitSum(), Credit = this._data.GetOverallCreditSum() };
            this.FillSumRow(groupRow, expenditureRow);
        }

        /// <summary>
        /// Registers the row as a group sum and always shows both amounts, zeros included, unlike
        /// the Δ rows.
        /// </summary>
        void FillSumRow(Row row, ExpenditureRow sum) {
            this._rows.Add(row, sum);
            row[this._indexGroupNumber] = "Σ";
            row[this._indexDebit] = sum.Debit;
            row[this._indexCredit] = sum.Credit;
            row.Style = this._grid.Styles[_STYLE_SUM];
        }

        static AccountingCircleRow GetAccountingCircleRow(AccountingRowAccount rowAccount) {
            // Casts the row account's accounting row; anything other than an AccountingCircleRow
            // throws InvalidCastException.
            return (AccountingCircleRow)rowAccount.AccountingRow;
        }

        static IEnumerable<object> GetCollapsed(Node[] nodes) {
            return nodes.Where(n => n.Collapsed).Select(n => n.Row.UserData).Concat(nodes.SelectMany(n => GetCollapsed(n.Nodes)));
        }

        ExpenditureRow GetRow(int row) {
            // Returns null for rows that were never registered, such as open-item rows.
            return this._rows.ContainsKey(this._grid.Rows[row]) ? this._rows[this._grid.Rows[row]] : null;
        }

        /// <summary>
        /// Finds the node's last child and returns its ExpenditureRow only when it is flagged
        /// IsGroupSum. For group rows that child is the Δ row, because the sum builders add it
        /// last.
        /// </summary>
        ExpenditureRow GetSumRow(int row) {
            var rowNode = this._grid.Rows[row].Node;
            var n = rowNode.GetNode(NodeTypeEnum.LastChild);
            if (n == null)
                return null;
            var sumRow = this._rows.ContainsKey(n.Row) ? this._rows[n.Row] : null;
            if (sumRow == null)
                return null;
            return sumRow.IsGroupSum ? sumRow : null;
        }

        void OnProgressChanged(int progress) {
            ProgressChanged?.Invoke(this, new TypedEventArgs<int>(progress));
        }

        void OnToggleableColumnsChanged() {
            ToggleableColumnsChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnVisibleColumnsChanged(EventArgs e) {
            VisibleColumnsChanged?.Invoke(this, e);
        }

        void Reset() {
            if (this._data != null) {
                this._grid.BeginUpdate();
                this.Set(this._data);
                this._grid.EndUpdate();
            }
        }

        void RestoreSettings() {
            // Every node is collapsed first, and then only stored rows whose parent is absent or
            // already expanded are opened. A child is opened only if its parent was expanded
            // earlier in this loop, so the order GetExpanded yields matters.
            this._grid.CollapseAll();
            foreach (var row in this._storage.GetExpanded()) {
                if (this._grid.Rows[row].Node.Parent == null || this._grid.Rows[row].Node.Parent.Expanded)
                    this._grid.Rows[row].Node.Expanded = true;
            }
        }

        void SetColumnIndices() {
            this._indexAccountName = this._grid.Cols["ColumnAccountName"].Index;
            this._indexAccountNumber = this._grid.Cols["ColumnAccountNumber"].Index;
            this._indexAccountTypeName = this._grid.Cols["ColumnAccountTypeName"].Index;
            this._indexAccountTypeNumber = this._grid.Cols["ColumnAccountTypeNumber"].Index;
            this._indexContraAccountName = this._grid.Cols["ColumnContraAccountName"].Index;
            this._indexContraAccountNumber = this._grid.Cols["ColumnContraAccountNumber"].Index;
            this._indexContraAccountTypeName = this._grid.Cols["ColumnContraAccountTypeName"].Index;
            this._indexContraAccountTypeNumber = this._grid.Cols["ColumnContraAccountTypeNumber"].Index;
            this._indexAccountingDate = this._grid.Cols["ColumnAccountingDate"].Index;
            // The remark index points at ColumnAccountingText and the text index at
            // ColumnAccountingCircleText; the row text goes into the first and the circle text
            // into the second.
            this._indexAccountingRemark = this._grid.Cols["ColumnAccountingText"].Index;
            this._indexAccountingText = this._grid.Cols["ColumnAccountingCircleText"].Index;
            this._indexCreationTime = this._grid.Cols["ColumnCreationTime"].Index;
            this._indexCreationUserLogin = this._grid.Cols["ColumnCreationUserLogin"].Index;
            this._indexCreationUserName = this._grid.Cols["ColumnCreationUserName"].Index;
            this._indexCredit = this._grid.Cols["ColumnCredit"].Index;
            this._indexDebit = this._grid.Cols["ColumnDebit"].Index;
            this._indexDocumentDateClearing = this._grid.Cols["ColumnClearingDate"].Index;
            this._indexDocumentDateOrigin = this._grid.Cols["ColumnDocumentDate"].Index;
            this._indexDocumentNumber = this._grid.Cols["ColumnDocumentNumber"].Index;
            this._indexGroupNumber = this._grid.Cols["ColumnNumber"].Index;
            this._indexJournalNumber = this._grid.Cols["ColumnJournal"].Index;
            this._indexMemo = this._grid.Cols["ColumnMemo"].Index;
        }

        void UpdateContext() {
            // Context changes are batched between BeginUpdate and EndUpdate, so listeners get the
            // final context once.
            var updatePreventedStatus = this.Context.BeginUpdate();
            this.ClearContext();

            // Rows below Rows.Fixed are header rows and carry no context.
            if (this._grid.Row >= this._grid.Rows.Fixed) {
                var r = this._grid.Rows[this._grid.Row];
                var row = r.UserData as ExpenditureAccounting;

                // The clicked column chooses what becomes the context object; only accounting rows
                // (UserData of ExpenditureAccounting) supply user, account type or account. Other
                // rows fall back to their UserData, such as a main account, account option or open
                // item.
                switch (this._grid.Cols[this._grid.Col].Name) {
                    case "ColumnCreationUserLogin":
                    case "ColumnCreationUserName":
                        if (row != null) {
                            base.Context.Set(row.AccountingCircle.UserCreation);
                        }
                        break;
                    case "ColumnAccountTypeNumber":
                    case "ColumnAccountTypeName":
                        if (row != null) {
                            base.Context.Set(row.MainAccount.Type);
                        }
                        break;
                    case "ColumnAccountNumber":
                    case "ColumnAccountName":
                        if (row != null) {
                            base.Context.Set(row.MainAccount);
                        }
                        break;
                    case "ColumnContraAccountTypeNumber":
                    case "ColumnContraAccountTypeName":
                        // Contra-account context is set only when the accounting has exactly one
                        // contra account, since a single one cannot be chosen from several.
                        if (row != null && row.GetContraAccounts().IsSingle()) {
                            base.Context.Set(row.GetContraAccounts().Single().Type);
                        }
                        break;
                    case "ColumnContraAccountName":
                    case "ColumnContraAccountNumber":
                        if (row != null && row.GetContraAccounts().IsSingle()) {
                            base.Context.Set(row.GetContraAccounts().Single());
                        }
                        break;
                    default:
                        if (r.UserData != null)
                            base.Context.Set(r.UserData);
                        break;
                }

                // For accounting rows the accounting circle is always added as extra context,
                // whatever the column.
                if (row != null) {
                    this.AddContext(row.AccountingCircle);
                }
            }
            else {
                this.ClearContext();
            }

            this.Context.EndUpdate(updatePreventedStatus);
        }

        void UpdateNodeStateStorage(RowColEventArgs e) {
            // Only non-header rows are recorded; the storage gets the row index marked as
            // collapsed or expanded.
            if (e.Row >= this._grid.Rows.Fixed) {
                if (this._grid.Rows[e.Row].Node.Collapsed)
                    this._storage.Collapse(e.Row);
                else
                    this._storage.Expand(e.Row);
            }
        }

        /// <summary>
        /// Debit shows when it is non-zero, or when force is set and credit is zero, so a balanced
        /// collapsed group still shows 0. Credit shows only when non-zero; all other cells are
        /// cleared to null.
        /// </summary>
        void UpdateRow(int row, ExpenditureRow expenditureRow, bool force) {
            if (expenditureRow.Debit != 0 || (force && expenditureRow.Credit == 0))
                this._grid.Rows[row]["ColumnDebit"] = expenditureRow.Debit;
            else
                this._grid.Rows[row]["ColumnDebit"] = null;
            this._grid.Rows[row]["ColumnCredit"] = expenditureRow.Credit != 0 ? (object) expenditureRow.Credit : null;
        }

        /// <summary>
        /// When a group node collapses, its row takes the net balance from its Δ row; when it
        /// expands, its amounts are cleared because the children show them.
        /// </summary>
        void UpdateSumRow(RowColEventArgs e) {
            // An event without a row index (-1) has nothing to update.
            if (e.Row == -1)
                return;

            var node = this._grid.Rows[e.Row].Node;
            var row = this.GetRow(e.Row);
            var sum = this.GetSumRow(e.Row);

            // Only group rows whose last child is a registered sum row qualify; accounting and
            // open-item rows are left unchanged.
            if (row != null && row.IsGroup && sum != null) {
                if (node.Collapsed) {
                    // Δ values are swapped back here. For a group with debit 100 and credit 40, Δ
                    // holds Debit 0 and Credit 60, so the collapsed row shows 60 under debit and
                    // nothing under credit.
                    row.Debit = sum.Credit;
                    row.Credit = sum.Debit;
                    this.UpdateRow(e.Row, row, true);
                }
                else {
                    // The values are set to zero on the stored ExpenditureRow itself, so
                    // GetDisplayed returns 0 amounts for expanded group rows.
                    row.Debit = 0m;
                    row.Credit = 0m;
                    this.UpdateRow(e.Row, row, false);
                }
            }
        }
    }
}
