/*
 * Shows bank movements and, after them, open payment instructions in a C1FlexGrid, with each row
 * keeping its source object in UserData. Add appends the rows, records for each movement the
 * non-dynamic accounting circle it belongs to, and gives every instruction row a running balance.
 * When the current cell changes, UpdateContext puts the objects of the current row into Context
 * and SelectedChanged is raised. The column properties read and write order, width and visibility
 * so that callers can store and restore them, and text search goes through ComponentSearch back to
 * Search.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib {
	public class ControlBankMovements : ControlStandard, ISettingColumns, ISimpleSearch {
		private const string _SETTING_COLUMN_WIDTHS = "ControlBankMovementsColumnWidths";
		private IEnumerable<SimpleBalance> _openItemBalances;
		private IContainer components;
		private C1FlexGrid _grid;
		private ComponentSearch _componentSearch;
		private ContextMenuStrip _contextMenu;
		/// <summary>
		/// Filled by Add and emptied by Clear; UpdateContext reads it to find open items for the
		/// current movement.
		/// </summary>
		private readonly Dictionary<BankMovement, AccountingCircle> _bookedMovements = new Dictionary<BankMovement, AccountingCircle>();

		public ControlBankMovements() {
			InitializeComponent();
			_grid.InitCaptions();
			_grid.DoubleClick += Grid_DoubleClick;
			_grid.RowColChange += Grid_RowColChange;
			_componentSearch.SimpleSearch = this;
			_componentSearch.NotifyFailedSearch = true;
			_componentSearch.SearchAmountSupported = true;
		}

		/// <summary>
		/// On a data row this runs the context's default function; on one of the fixed header rows
		/// it auto-sizes the column that was clicked.
		/// </summary>
		private void Grid_DoubleClick(object sender, EventArgs e) {
			var r = _grid.HitTest().Row;

			if (r >= _grid.Rows.Fixed) {
				Context.ExecuteDefaultFunction();
			} else if (r < _grid.Rows.Fixed) {
				var c = _grid.HitTest().Column;
				_grid.AutoSizeCol(c);
			}
		}

		public event EventHandler SelectedChanged;
		/// <summary>
		/// The accessors are empty, so handlers added through the interface are dropped and this
		/// event is never raised.
		/// </summary>
		event EventHandler ISettingColumns.ToggleableColumnsChanged {
			add { }
			remove { }
		}

		public event EventHandler VisibleColumnsChanged;

		/// <summary>
		/// This is evaluated lazily, so it reflects the checkbox states at the moment the caller
		/// enumerates it.
		/// </summary>
		public IEnumerable<BankMovement> Checked {
			get {
				for (var rowIndex = _grid.Rows.Fixed; rowIndex < _grid.Rows.Count; rowIndex++) {
					var row = _grid.Rows[rowIndex];
					if ((bool) row["ColSelect"]) {
						yield return (BankMovement) row.UserData;
					}
				}
			}
		}

		public IEnumerable<string> ColumnCaptions => _grid.GetColumnCaptions();

		public Dictionary<string, int> ColumnsOrder {
			get => _grid.GetColumnOrder();
			set => _grid.SetColumnOrder(value);
		}

		public Dictionary<string, int> ColumnsWidth {
			// Keys are column names; when setting, each key must name an existing column.
			get => _grid.Cols.OfType<Column>().ToDictionary(col => col.Name, col => col.WidthDisplay);
			set {
				foreach (var pair in value) {
					_grid.Cols[pair.Key].WidthDisplay = pair.Value;
				}
			}
		}

		[DefaultValue(false)]
		public bool ShowCheckboxes {
			get => _grid.Cols["ColSelect"].Visible;
			set {
				_grid.Cols["ColSelect"].Visible = value;
				OnVisibleColumnsChanged();
			}
		}

		/// <summary>
		/// ColSelect is left out because ShowCheckboxes controls it.
		/// </summary>
		public string[] ToggableColumns =>
			_grid.GetColumnNames().Except(new[] {"ColSelect"}).ToArray();

		public string[] VisibleColumns {
			get => _grid.GetVisibleColumnNames().ToArray();
			set {
				_grid.SetVisibleColumnsByName(value, ToggableColumns);
				OnVisibleColumnsChanged();
			}
		}

		/// <summary>
		/// Rows are appended to those already shown; call Clear first to replace them.
		/// </summary>
		public void Add(BankMovement[] movements, AccountingCircle[] accountingCircles, Instruction[] openInstructions, SimpleBalance[] openItemBalances) {
			movements.ArgumentIsNotNull(nameof(movements));
			openInstructions.ArgumentIsNotNull(nameof(openInstructions));
			openItemBalances.ArgumentIsNotNull(nameof(openItemBalances));

			_openItemBalances = openItemBalances;
			// The selection is captured before rows are added, so that a change can be detected
			// below.
			var selected = _grid.GetCurrentUserData<BankMovement>();

			_grid.BeginUpdate();

			foreach (var movement in movements) {
				// The || short-circuits, so Booking is read only for booked movements; Single
				// throws unless exactly one circle has the booking's id.
				var incomplete = !movement.Booked || accountingCircles.Single(c => c.Id == movement.Booking.IdAccountingCircle).IsCancelation;
				var accountingCircle = accountingCircles.FirstOrDefault(c => c.Id == movement.CircleId && !c.IsDynamic);

				// This adds the circle for the movement, or replaces the one stored when the same
				// movement is added again.
				if (accountingCircle != null && !_bookedMovements.ContainsKey(movement)) {
					_bookedMovements.Add(movement, accountingCircle);
				} else if (accountingCircle != null) {
					_bookedMovements[movement] = accountingCircle;
				}

				AddRow(movement, incomplete);
			}

			// The running balance starts from the last movement's balance, or 0 if there are none.
			// For example, with 100 and instructions paying 30 and 20, the instruction rows show
			// 130 and 150.
			var lastBalance = movements.Any() ? movements.Last().Balance : 0;

			foreach (var instruction in openInstructions) {
				lastBalance += instruction.Paying;

				AddRow(instruction, lastBalance);
			}

			_grid.AutoSizeRows();

			// The context is refreshed only when the object in the current row differs from the
			// one captured before the update.
			if (selected != _grid.GetCurrentUserData<BankMovement>()) {
				UpdateContext();
				OnSelectedChanged();
			}
			_grid.EndUpdate();
		}

		public void Clear() {
			// Cutting the count back to Fixed removes all data rows and keeps the header rows;
			// _openItemBalances is kept until the next Add.
			_grid.Rows.Count = _grid.Rows.Fixed;
			_bookedMovements.Clear();
		}

		public string GetCaption(string columnName) {
			return _grid.GetCaption(columnName);
		}

		public List<BankMovement> GetMovements() {
			return _grid.Rows.Cast<Row>().Skip(_grid.Rows.Fixed).Where(r => r.UserData is BankMovement).Select(r => r.UserData).Cast<BankMovement>().ToList();
		}

		public List<Instruction> GetOpenInstructions() {
			return _grid.Rows.Cast<Row>().Skip(_grid.Rows.Fixed).Where(r => r.UserData is Instruction).Select(r => r.UserData).Cast<Instruction>().ToList();
		}

		public bool Search(string text) {
			return _grid.Search(text);
		}

		public void Select(BankMovement bankMovement) {
			bankMovement.ArgumentIsNotNull(nameof(bankMovement));
			// UserData is typed object, so == compares references, and the last matching row wins.
			var row = _grid.Rows.Cast<Row>().Skip(_grid.Rows.Fixed).LastOrDefault(r => r.UserData == bankMovement);

			if (row != null) {
				// The cursor goes to the first visible column; First throws if no column is
				// visible.
				var column = _grid.Cols.Cast<Column>().First(c => c.Visible);
				_grid.Select(row.Index, column.Index, true);
			}
		}

		public void SetChecked(BankMovement movement, bool @checked) {
			// If the movement has no row, FindRow returns null and the indexer then throws.
			FindRow(movement)["ColSelect"] = @checked;
		}

		private void AddRow(BankMovement movement, bool incomplete) {
			var row = _grid.Rows.Add();

			row["ColEntryDate"] = movement.EntryDate;
			row["ColValueDate"] = movement.ValueDate;
			row["ColPurpose"] = movement.Purpose;
			row["ColAmount"] = movement.Amount;
			row["ColCurrency"] = movement.Currency;
			row["ColPrimaNota"] = movement.PrimaNotaNumber;
			row["ColTransactionType"] = movement.TransactionType;
			row["ColSortCode"] = movement.SortCode;
			row["ColBankAccountNumber"] = movement.BankAccountNumber;
			row["ColCorrespondentSortCode"] = movement.CorrespondentSortCode;
			row["ColCorrespondentBankAccountNumber"] = movement.CorrespondentBankAccountNumber;
			row["ColCorrespondentName"] = movement.CorrespondentName;
			row["ColMandate"] = movement.Mandate;
			row["ColEndToEndId"] = movement.EndToEndId;
			row["ColBalance"] = movement.Balance;
			row["ColUserCreation"] = movement.UserCreation.ToString();
			row["ColTimeCreation"] = movement.TimeCreation;

			if (incomplete) {
				// Rows flagged incomplete (unbooked, or booked in a cancellation circle) get a
				// back colour derived through ToToCorrect.
				row.StyleNew.BackColor = row.Style.BackColor.ToToCorrect();
			}

			row.UserData = movement;
		}

		private void AddRow(Instruction instruction, decimal balance) {
			var row = _grid.Rows.Add();
			// The shown date comes from Minimal, which combines instruction.Date with the
			// transmission date, or with today when there is no timestamp.
			var dateOpen = instruction.Date.Minimal(instruction.TransmissionTimestamp.GetValueOrDefault(DateTime.Today).Date);

			row["ColEntryDate"] = dateOpen;
			row["ColValueDate"] = dateOpen;
			row["ColPurpose"] = UtilSubsembly.CreatePurpose(instruction, Int32.MaxValue, Int32.MaxValue).Concat("\n");
			row["ColAmount"] = instruction.Paying;
			row["ColTransactionType"] = "Offene LanvaVan-Zahlungsanweisung";
			row["ColCorrespondentSortCode"] = instruction.TargetBic;
			row["ColCorrespondentBankAccountNumber"] = instruction.TargetIban;
			row["ColCorrespondentName"] = instruction.TargetOwner;
			row["ColMandate"] = instruction.Mandate.GetIfNotNull(m => m.Number);
			row["ColEndToEndId"] = instruction.Uid;
			row["ColBalance"] = balance;
			row["ColUserCreation"] = instruction.UserCreation.ToString();
			row["ColTimeCreation"] = instruction.TimeCreation;
			row.UserData = instruction;
			// Instruction rows are marked with a back colour derived through ToDynamic.
			row.StyleNew.BackColor = row.Style.BackColor.ToDynamic();
		}

		private Row FindRow(BankMovement movement) {
			return _grid.Rows.Cast<Row>().Skip(_grid.Rows.Fixed).FirstOrDefault(row => row.UserData == movement);
		}

		/// <summary>
		/// When the instruction has a mandate, the balance must also list that mandate among its
		/// Accounts. Without one, the first balance for the open item is used. Returns null when
		/// nothing matches.
		/// </summary>
		private SimpleBalance GetOpenItemBalanceForOpenInstruction(Instruction instruction) {
			return instruction.Mandate != null
				? _openItemBalances.FirstOrDefault(b => b.Account == instruction.OpenItem && b.Accounts.Contains(instruction.Mandate))
				: _openItemBalances.FirstOrDefault(b => b.Account == instruction.OpenItem);
		}

		private void Grid_RowColChange(object sender, EventArgs e) {
			UpdateContext();

			OnSelectedChanged();
		}

		private void OnSelectedChanged() {
			SelectedChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnVisibleColumnsChanged() {
			VisibleColumnsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Context is rebuilt from scratch between BeginUpdate and EndUpdate, and the token from
		/// BeginUpdate is passed back at the end.
		/// </summary>
		private void UpdateContext() {
			var refreshContextSupport = Context.BeginUpdate();

			Context.Clear();

			// The displayed text of the current cell is put into the context only when it is not
			// blank.
			if (!string.IsNullOrWhiteSpace(_grid.GetDataDisplay())) {
				Context.Set(_grid.GetDataDisplay());
			}

			if (_grid.GetCurrentUserData<BankMovement>() != null) {
				var m = _grid.GetCurrentUserData<BankMovement>();
				Context.Set(m);

				if (_bookedMovements.ContainsKey(m)) {
					var accountingCircle = _bookedMovements[m];
					var openItems = accountingCircle.GetOpenItems().ToArray();

					// An open item balance is added only when the circle has exactly one open
					// item, because otherwise it is unclear which balance applies.
					if (openItems.IsSingle()) {
						var openItemBalance = _openItemBalances.FirstOrDefault(b => b.Account == openItems.Single());
						if (openItemBalance != null) {
							Context.Set(openItemBalance);
						}
					}
				}
			}

			if (_grid.GetCurrentUserData<Instruction>() != null) {
				var i = _grid.GetCurrentUserData<Instruction>();

				Context.Set(i);
				// The open item is registered under the IOpenItemAccount type, so consumers look
				// it up by that interface.
				Context.Set<IOpenItemAccount>(i.OpenItem);

				var openItemBalance = GetOpenItemBalanceForOpenInstruction(i);
				if (openItemBalance != null) {
					Context.Set(openItemBalance);
				}
			}

			Context.EndUpdate(refreshContextSupport);
		}

		protected override void Dispose(bool disposing) {
			// components owns the search component and the context menu created in
			// InitializeComponent.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			components = new Container();
			var resources = new ComponentResourceManager(typeof(ControlBankMovements));
			_grid = new C1FlexGrid();
			_componentSearch = new ComponentSearch(components);
			_contextMenu = new ContextMenuStrip(components);
			((ISupportInitialize) _grid).BeginInit();
			SuspendLayout();

			_grid.AllowEditing = false;
			_grid.AllowMergingFixed = AllowMergingEnum.Spill;
			_grid.AllowSorting = AllowSortingEnum.None;
			_grid.AutoClipboard = true;
			_grid.BackColor = SystemColors.Control;
			_grid.BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.XpThemes;
			_grid.ColumnInfo = resources.GetString("_grid.ColumnInfo");
			_grid.Dock = DockStyle.Fill;
			_grid.Font = new Font("Microsoft Sans Serif", 8.25f);
			_grid.Location = new Point(0, 0);
			_grid.Name = "_grid";
			_grid.Rows.Count = 2;
			_grid.Rows.DefaultSize = 17;
			_grid.Rows.Fixed = 2;
			_grid.SelectionMode = SelectionModeEnum.Cell;
			_grid.Size = new Size(1280, 290);
			_grid.StyleInfo = resources.GetString("_grid.StyleInfo");
			_grid.TabIndex = 1;

			_componentSearch.FormDetail = null;
			_componentSearch.FormStartPosition = FormStartPosition.CenterParent;
			_componentSearch.ToolStrip = _contextMenu;

			_contextMenu.ImeMode = ImeMode.Disable;
			_contextMenu.Name = "_contextMenuStripSearch";
			_contextMenu.Size = new Size(166, 48);

			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ContextMenuStrip = _contextMenu;
			Controls.Add(_grid);
			Name = "ControlBankMovements";
			Size = new Size(1280, 290);
			((ISupportInitialize) _grid).EndInit();
			ResumeLayout(false);
		}
	}
}
