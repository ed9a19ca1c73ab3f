/*
 * Shows bank movement allocations in a flex grid, one row per allocation, and lets the user
 * reassign each one to a main account type, main account and open item through three combo box
 * cell editors. Each row's UserData holds the current allocation, while _originalAllocations keeps
 * the allocation first added at the same position; comparing the two marks edits and picks row
 * styles. An edit runs BeforeEdit (fill the cell's combo box), then ValidateEdit (build a
 * replacement allocation), then AfterEdit (redraw the row). Open item choices come only from
 * _openItems, which callers fill and which is emptied whenever MandatoryClient changes. Cursor
 * moves update row editability and Context, then raise SelectedChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using C1.Win.C1FlexGrid;
using LanvaVan.Base.Lib;
using LanvaVan.Payment.Lib;

namespace LanvaVan.Payment.AllocateBankMovements
{
   public partial class ControlBankMovementAllocations : ControlStandard, ISimpleSearch, ISettingColumns
   {
      /// <summary>
      /// Set by Grid_KeyDown when Return is pressed in the checkbox column; the next
      /// Grid_BeforeEdit resets it and cancels that one edit.
      /// </summary>
      private bool _cancelEdit = false;

      private IMandatoryClient _mandatoryClient;
      /// <summary>
      /// Open item accounts offered in the open item combo box, each mapped to its balance, or to
      /// null while no balance is known.
      /// </summary>
      private readonly Dictionary<IOpenItemAccount, SimpleBalance> _openItems = new Dictionary<IOpenItemAccount, SimpleBalance>();
      /// <summary>
      /// Kept parallel to the grid rows: entry i belongs to row Rows.Fixed + i. With one fixed row,
      /// row 3 maps to entry 2. Add, AddRange and Clear change rows and entries together, and this
      /// mapping relies on rows staying in the order they were added.
      /// </summary>
      private readonly List<BankMovementAllocation> _originalAllocations = new List<BankMovementAllocation>();

      public ControlBankMovementAllocations()
      {
         InitializeComponent();

         _grid.AfterEdit += Grid_AfterEdit;
         _grid.AfterResizeColumn += Grid_AfterResizeColumn;
         _grid.BeforeEdit += Grid_BeforeEdit;
         _grid.KeyDown += Grid_KeyDown;
         _grid.KeyUp += Grid_KeyUp;
         _grid.KeyUpEdit += Grid_KeyUpEdit;
         _grid.RowColChange += Grid_RowColChange;
         _grid.ValidateEdit += Grid_ValidateEdit;
         _grid.DoubleClick += Grid_DoubleClick;

         _grid.InitCaptions();
         // Each number column edits through a combo box whose SelectedChanged handler writes the
         // matching name cell while the editor is open.
         _grid.Cols["ColAccountTypeNumber"].Editor = _comboBoxAccountType;
         _grid.Cols["ColAccountNumber"].Editor = _comboBoxAccount;
         _grid.Cols["ColOpenItemNumber"].Editor = _comboBoxOpenItem;

         AutoSizeEditors();
      }

      public event EventHandler SelectedChanged;

      /// <summary>
      /// Never raised: the accessors discard every handler.
      /// </summary>
      event EventHandler ISettingColumns.ToggleableColumnsChanged
      {
         add { }
         remove { }
      }

      public event EventHandler VisibleColumnsChanged;

      /// <summary>
      /// Yields lazily, so the grid is read when the caller enumerates. The bool cast relies on
      /// AddRow always setting ColSelect.
      /// </summary>
      public IEnumerable<BankMovementAllocation> Checked
      {
         get
         {
            for (int rowIndex = _grid.Rows.Fixed; rowIndex < _grid.Rows.Count; rowIndex++)
            {
               Row row = _grid.Rows[rowIndex];
               if ((bool)row["ColSelect"])
               {
                  yield return (BankMovementAllocation)row.UserData;
               }
            }
         }
      }

      public Dictionary<string, int> ColumnsWidth
      {
         get
         {
            return _grid.Cols
               .OfType<Column>()
               .ToDictionary(col => col.Name, col => col.WidthDisplay);
         }
         set
         {
            // Only the listed columns are resized; the other columns keep their widths.
            foreach (KeyValuePair<string, int> pair in value)
            {
               _grid.Cols[pair.Key].WidthDisplay = pair.Value;
            }
         }
      }

      public IMandatoryClient MandatoryClient
      {
         get { return _mandatoryClient; }
         // Assigning the current value does nothing. A new client drops every known and created
         // open item, allows editing only when the client is non-null, and reloads the account
         // type choices.
         set
         {
            if (_mandatoryClient != value)
            {
               _mandatoryClient = value;

               ClearOpenItems();

               _grid.AllowEditing = (_mandatoryClient != null);

               UpdateComboBoxAccountType();
            }
         }
      }

      public BankMovementAllocation Selected
      {
         get { return _grid.GetCurrentUserData<BankMovementAllocation>(); }
      }

      public bool SelectedIsAssignableNewOpenItem
      {
         // Rows whose allocation carries an instruction are shown read-only, so only rows without
         // one can receive a new open item.
         get { return Selected != null && Selected.Instruction == null; }
      }

      public string[] ToggableColumns
      {
         get
         {
            // Every column except the checkbox column can be toggled.
            return _grid.GetColumnNames().Except(new[] { "ColSelect" }).ToArray();
         }
      }

      public string[] VisibleColumns
      {
         get { return _grid.GetVisibleColumnNames().ToArray(); }
         set
         {
            _grid.SetVisibleColumnsByName(value, ToggableColumns);
            OnVisibleColumnsChanged();
         }
      }

      public Dictionary<string, int> ColumnsOrder
      {
         get { return _grid.GetColumnOrder(); }
         set { _grid.SetColumnOrder(value); }
      }

      public DynamicOpenItemCreator OpenItemCreator { get; } = new DynamicOpenItemCreator();

      /// <summary>
      /// RowColChange is detached while the row is appended, so no selection update runs midway; it
      /// is raised afterwards only if the selected allocation changed. The original is stored
      /// before AddRow because AddRow's RefreshRow already looks it up by row position.
      /// </summary>
      public void Add(BankMovementAllocation allocation)
      {
         BankMovementAllocation old = Selected;
         _grid.RowColChange -= Grid_RowColChange;

         _originalAllocations.Add(allocation);
         Row row = AddRow(allocation);
         _grid.AutoSizeRow(row.Index);

         _grid.RowColChange += Grid_RowColChange;
         if ((object)old != Selected) UpdateAfterSelectedChanged();
      }

      public void AddOpenItem(IOpenItemAccount openItemAccount)
      {
         // The account starts without a balance; a key that is already present makes
         // Dictionary.Add throw.
         _openItems.Add(openItemAccount, null);
      }
      
      /// <summary>
      /// The input is materialised once so it is enumerated a single time; rows and editors are
      /// sized once after all rows exist.
      /// </summary>
      public void AddRange(IEnumerable<BankMovementAllocation> allocations)
      {
         BankMovementAllocation old = Selected;
         _grid.RowColChange -= Grid_RowColChange;

         var allocationsArray = allocations.ToArray();
         _originalAllocations.AddRange(allocationsArray);
         foreach (BankMovementAllocation allocation in allocationsArray)
         {
            AddRow(allocation);
         }

         _grid.AutoSizeRows();
         AutoSizeEditors();
         _grid.RowColChange += Grid_RowColChange;
         if ((object)old != Selected) UpdateAfterSelectedChanged();
      }

      /// <summary>
      /// Throws InvalidOperationException unless the selected row has no instruction. The new open
      /// item is created under the selected allocation's main account, registered without balance,
      /// preselected in the open item combo box, and becomes the row's allocation with rating 1.
      /// </summary>
      public void AssignNewOpenItem(string number, string name, string description)
      {
         if (!SelectedIsAssignableNewOpenItem)
            throw new InvalidOperationException();
         BankMovementAllocation original = Selected;

         IMainAccount mainAccount = original.MainAccount;
         IOpenItemAccount openItem = OpenItemCreator.CreateOpenItem(mainAccount, number, name, description);
         _openItems.Add(openItem, null);
         UpdateComboBoxOpenItem(mainAccount, openItem);
         Row row = _grid.Rows[_grid.Row];
         SetAllocation(row, new BankMovementAllocation(original.BankMovement, openItem, 1M));
         RefreshRow(row);
      }

      /// <summary>
      /// Rows and originals are emptied together to keep the row-to-entry mapping; _openItems is
      /// left as it is.
      /// </summary>
      public void Clear()
      {
         _grid.Rows.Count = _grid.Rows.Fixed;
         _originalAllocations.Clear();
      }

      public string GetCaption(string columnName)
      {
         return _grid.GetCaption(columnName);
      }

      public bool Search(string text)
      {
         return _grid.Search(text);
      }

      public void SetChecked(BankMovementAllocation allocation, bool @checked)
      {
         // Rows are matched by reference on the current allocation, so the object passed must be
         // the one the row holds now.
         FindRow(allocation)["ColSelect"] = @checked;
      }

      public void SetOpenItemBalance(SimpleBalance balance)
      {
         // Single throws unless the balance covers exactly one account. The indexer adds the
         // account if unknown or replaces its balance.
         IOpenItemAccount openItem = (IOpenItemAccount)balance.Accounts.Single();
         _openItems[openItem] = balance;
      }

      public void SetOpenItemBalances(IEnumerable<SimpleBalance> balances)
      {
         // Replaces every open item with the ones in the balances and also empties
         // OpenItemCreator.
         ClearOpenItems();
         foreach (SimpleBalance balance in balances)
         {
            SetOpenItemBalance(balance);
         }
      }

      private Row AddRow(BankMovementAllocation allocation)
      {
         Row row = _grid.Rows.Add();
         row.UserData = allocation;
         // ColSelect starts false so the bool casts in Checked and UpdateChecks succeed.
         row["ColSelect"] = false;
         RefreshRow(row);
         return row;
      }

      /// <summary>
      /// Assumes the name column directly follows the number column by index; the dropdown spans
      /// both, so a 70-pixel number column and a 180-pixel name column give a 250-pixel dropdown.
      /// Editors of any other type are left unchanged.
      /// </summary>
      private void AutoSizeEditor(Column columnNumber)
      {
         ComboBoxVisibleUniqueObject comboBox = columnNumber.Editor as ComboBoxVisibleUniqueObject;
         if (comboBox != null)
         {
            Column columnName = _grid.Cols[columnNumber.Index + 1];
            int dropdownWidth = columnNumber.Width + columnName.Width;
            comboBox.WidthColumnNumber = columnNumber.Width;
            comboBox.DropDownWidth = dropdownWidth;
         }
      }

      private void AutoSizeEditors()
      {
         // The open item editor is a different combo box type and keeps its own width.
         AutoSizeEditor(_grid.Cols["ColAccountTypeNumber"]);
         AutoSizeEditor(_grid.Cols["ColAccountNumber"]);
      }

      private void ClearOpenItems()
      {
         _openItems.Clear();
         OpenItemCreator.Clear();
      }

      private void ComboBoxAccount_SelectedChanged(object sender, EventArgs e)
      {
         // Acts only while this combo box is the active editor; the allocation itself changes
         // later in Grid_ValidateEdit.
         if (_grid.Editor == _comboBoxAccount)
         {
            Row row = _grid.Rows[_grid.Row];
            var mainAccount = (IMainAccount)_comboBoxAccount.Selected;
            row["ColAccountName"] = mainAccount?.Name;
         }
      }

      private void ComboBoxAccountType_SelectedChanged(object sender, EventArgs e)
      {
         if (_grid.Editor == _comboBoxAccountType)
         {
            Row row = _grid.Rows[_grid.Row];
            var type = (IMainAccountType)_comboBoxAccountType.Selected;
            row["ColAccountTypeName"] = type?.Name;
         }
      }

      private void ComboBoxOpenItem_SelectedChanged(object sender, EventArgs e)
      {
         if (_grid.Editor == _comboBoxOpenItem)
         {
            Row row = _grid.Rows[_grid.Row];
            var openItem = (IOpenItemAccount)_comboBoxOpenItem.Selected;
            row["ColOpenItemName"] = openItem?.Name;
         }
      }

      private Row FindRow(BankMovementAllocation allocation)
      {
         // Returns null when no row holds this exact object; after an edit a row holds a
         // replacement, so the earlier object no longer matches.
         return MovementRows().FirstOrDefault(row => row.UserData == allocation);
      }

      /// <summary>
      /// Precedence: edited, then has instruction, then rating at most 0.3 (low), at least 0.7
      /// (high), otherwise medium. The name combines row parity and state; an unedited odd row with
      /// rating 0.5 and no instruction gets "Normal_Medium" in dark orange. Each style is created
      /// once, inheriting from Alternate or Normal, and reused later.
      /// </summary>
      private CellStyle GetCellStyle(Row row)
      {
         BankMovementAllocation allocation = (BankMovementAllocation)row.UserData;
         BankMovementAllocation original = GetOriginalAllocation(row);
         // Edited means the row holds a different object than its original, compared by reference.
         bool edited = (object)allocation != original;
         bool even = row.Index % 2 == 0;
         string styleName = even ? "Alternate" : "Normal";
         if (edited)
         {
            styleName += "_Edited";
         }
         else if (allocation.Instruction != null)
         {
            styleName += "_ReadOnly";
         }
         else if (allocation.Rating <= 0.3M)
         {
            styleName += "_Low";
         }
         else if (allocation.Rating >= 0.7M)
         {
            styleName += "_High";
         }
         else
         {
            styleName += "_Medium";
         }

         CellStyle style = _grid.Styles[styleName];
         if (style == null)
         {
            CellStyle parent = even ? _grid.Styles.Alternate : _grid.Styles.Normal;
            style = _grid.Styles.Add(styleName, parent);
            if (edited)
            {
               style.ForeColor = Color.DarkBlue;
            }
            else if (allocation.Instruction != null)
            {
               style.ForeColor = Color.LightGray;
            }
            else if (allocation.Rating <= 0.3M)
            {
               style.ForeColor = Color.DarkRed;
            }
            else if (allocation.Rating >= 0.7M)
            {
               style.ForeColor = Color.DarkGreen;
            }
            else
            {
               style.ForeColor = Color.DarkOrange;
            }
         }
         return style;
      }

      private BankMovementAllocation GetOriginalAllocation(Row row)
      {
         // With one fixed row, row index 4 gives entry 3.
         int index = row.Index - _grid.Rows.Fixed;
         return _originalAllocations[index];
      }

      private void Grid_AfterEdit(object sender, RowColEventArgs e)
      {
         if (e.Col == _grid.Cols["ColSelect"].Index)
         {
            // A checkbox change is spread to the other rows before the edited row is redrawn.
            UpdateChecks(e.Row);
         }
         RefreshRow(_grid.Rows[e.Row]);
      }

      private void Grid_AfterResizeColumn(object sender, RowColEventArgs e)
      {
         // Resizing either the number or the name column changes the dropdown width, so both
         // trigger a recalculation.
         if (e.Col == _grid.Cols["ColAccountTypeNumber"].Index || 
            e.Col == _grid.Cols["ColAccountTypeName"].Index)
         {
            AutoSizeEditor(_grid.Cols["ColAccountTypeNumber"]);
         }
         else if (e.Col == _grid.Cols["ColAccountNumber"].Index || 
            e.Col == _grid.Cols["ColAccountName"].Index)
         {
            AutoSizeEditor(_grid.Cols["ColAccountNumber"]);
         }
      }

      private void Grid_BeforeEdit(object sender, RowColEventArgs e)
      {
         // Header rows are ignored.
         if (e.Row < _grid.Rows.Fixed)
            return;
         if (_cancelEdit)
         {
            // cancel double editing
            _cancelEdit = false;
            e.Cancel = true;
         }
         else
         {
            // Loads the combo box with the row's current values before the editor opens.
            UpdateComboBox(e.Row, e.Col);
         }
      }

      private void Grid_DoubleClick(object sender, EventArgs e)
      {
         // Only a double click on a header row auto-sizes the column under the pointer.
         if (_grid.HitTest().Row < _grid.Rows.Fixed)
         {
            int col = _grid.HitTest().Column;
            _grid.AutoSizeCol(col);
         }
      }

      private void Grid_KeyDown(object sender, KeyEventArgs e)
      {
         if (_grid.Col == _grid.Cols["ColSelect"].Index && e.KeyCode == Keys.Return)
         {
            _cancelEdit = true;
         }
      }      

      /// <summary>
      /// SelectNext runs first, so the checkbox column test applies to the cell just moved to.
      /// </summary>
      private void Grid_KeyUp(object sender, KeyEventArgs e)
      {
         if (e.KeyCode == Keys.Return)
         {
            e.Handled = true;
            SelectNext();
            if (_grid.Col == _grid.Cols["ColSelect"].Index)
            {
               // finish editing if a check box was modified
               _grid.FinishEditing(true);
            }
         }
      }

      private void Grid_KeyUpEdit(object sender, KeyEditEventArgs e)
      {
         if (e.KeyCode == Keys.Escape)
         {
            e.Handled = true;
            // The row is then rebuilt from its allocation, overwriting name cells the combo box
            // handlers may have changed during editing.
            _grid.FinishEditing(true);
            Row row = _grid.Rows[e.Row];
            RefreshRow(row);
         }
         else if (e.KeyCode == Keys.Return)
         {
            e.Handled = true;
            // Here editing is ended before moving, in contrast to Grid_KeyUp.
            if (_grid.Col == _grid.Cols["ColSelect"].Index)
            {
               // finish editing if a check box was modified
               _grid.FinishEditing(true);
            }
            SelectNext();
         }
      }

      private void Grid_RowColChange(object sender, EventArgs e)
      {
         UpdateAfterSelectedChanged();
      }

      private void Grid_ValidateEdit(object sender, ValidateEditEventArgs e)
      {
         // && binds tighter than ||: leaving the account type or account cell with nothing chosen
         // cancels validation and keeps the editor open. An empty open item is allowed and falls
         // back to the main account.
         if (e.Col == _grid.Cols["ColAccountTypeNumber"].Index && _comboBoxAccountType.Selected == null ||
             e.Col == _grid.Cols["ColAccountNumber"].Index && _comboBoxAccount.Selected == null)
         {
            e.Cancel = true;
         }
         else if (e.Col != _grid.Cols["ColSelect"].Index)
         {
            UpdateAllocation(e.Row, e.Col);
         }
      }

      private IEnumerable<Row> MovementRows()
      {
         return _grid.Rows.Cast<Row>().Where(row => row.Index >= _grid.Rows.Fixed);
      }
      
      private void OnSelectedChanged()
      {
         SelectedChanged?.Invoke(this, EventArgs.Empty);
      }

      private void OnVisibleColumnsChanged()
      {
         VisibleColumnsChanged?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      /// Rewrites every cell from the row's allocation. The rating is shown in percent: 0.456 gives
      /// Math.Round(45.6) = 46, shown as "46 %"; decimal rounding goes to even, so 0.125 shows as
      /// "12 %". Without an instruction the transmission cells stay empty.
      /// </summary>
      private void RefreshRow(Row row)
      {
         BankMovementAllocation allocation = (BankMovementAllocation)row.UserData;
         row["ColEntryDate"] = allocation.BankMovement.EntryDate;
         row["ColValueDate"] = allocation.BankMovement.ValueDate;
         row["ColPurpose"] = allocation.BankMovement.Purpose;
         row["ColAmount"] = allocation.BankMovement.Amount;
         row["ColCurrency"] = allocation.BankMovement.Currency;
         row["ColPrimaNota"] = allocation.BankMovement.PrimaNotaNumber;
         row["ColTransactionType"] = allocation.BankMovement.TransactionType;
         row["ColSortCode"] = allocation.BankMovement.SortCode;
         row["ColBankAccountNumber"] = allocation.BankMovement.BankAccountNumber;
         row["ColCorrespondentSortCode"] = allocation.BankMovement.CorrespondentSortCode;
         row["ColCorrespondentBankAccountNumber"] = allocation.BankMovement.CorrespondentBankAccountNumber;
         row["ColCorrespondentName"] = allocation.BankMovement.CorrespondentName;
         row["ColMandate"] = allocation.BankMovement.Mandate;
         row["ColEndToEndId"] = allocation.BankMovement.EndToEndId;
         row["ColBalance"] = allocation.BankMovement.Balance;
         row["ColAccountTypeNumber"] = allocation.MainAccount.Type.Number;
         row["ColAccountTypeName"] = allocation.MainAccount.Type.Name;
         row["ColAccountNumber"] = allocation.MainAccount.Number;
         row["ColAccountName"] = allocation.MainAccount.Name;
         row["ColOpenItemNumber"] = allocation.OpenItem?.Number;
         row["ColOpenItemName"] = allocation.OpenItem?.Name;
         row["ColTransmissionTimestamp"] = allocation.Instruction?.TransmissionTimestamp;
         row["ColTransmissionNote"] = allocation.Instruction?.Order.Note;
         row["ColTransmissionUid"] = allocation.Instruction?.Uid;
         row["ColRating"] = Math.Round(100 * allocation.Rating) + " %";
         row.Style = GetCellStyle(row);
      }

      /// <summary>
      /// In the type, account or open item number columns, Return cycles only through those three;
      /// elsewhere through all columns by index. Hidden columns are skipped, and an unlisted
      /// current column gives index 0. Past the last column the cursor moves to the first column of
      /// the next row; past the last row focus leaves for the next control.
      /// </summary>
      private void SelectNext()
      {
         int row = _grid.Row;
         int col = _grid.Col;
         Column colDef = _grid.Cols[col];
         var accountColDefs = new[] { _grid.Cols["ColAccountTypeNumber"], 
            _grid.Cols["ColAccountNumber"], _grid.Cols["ColOpenItemNumber"] };
         var colDefs = accountColDefs.Contains(colDef) ? 
            accountColDefs.ToList() :
            _grid.Cols.Cast<Column>().OrderBy(c => c.Index).ToList();
         colDefs.RemoveAll(c => !c.Visible);
         int index = colDefs.IndexOf(colDef) + 1;
         if (index < colDefs.Count)
         {
            col = colDefs[index].Index;
         }
         else
         {
            col = colDefs.First().Index;
            row++;
         }
         
         if (row < _grid.Rows.Count)
            _grid.Select(row, col);
         else
            _grid.SelectNextControl(this, true, true, false, true);
      }     

      /// <summary>
      /// If the new allocation has the same main account and open item as the original, the
      /// original object is restored, so the row counts as unedited again and keeps its original
      /// rating and instruction. Changing account A to B and back to A returns to the original.
      /// </summary>
      private void SetAllocation(Row row, BankMovementAllocation allocation)
      {
         BankMovementAllocation original = GetOriginalAllocation(row);
         if (allocation.MainAccount == original.MainAccount &&
             allocation.OpenItem == original.OpenItem)
         {
            allocation = original;
         }
         row.UserData = allocation;
      }

      /// <summary>
      /// Editability must be set before listeners react to SelectedChanged.
      /// </summary>
      private void UpdateAfterSelectedChanged()
      {
         UpdateAllowEdit();
         UpdateContext();
         OnSelectedChanged();
      }

      /// <summary>
      /// Each change builds a new allocation with rating 1 from the combo box's choice; an
      /// unchanged choice keeps the allocation. A new account type takes the first account the type
      /// offers, and First throws if it offers none. Clearing the open item falls back to an
      /// allocation on the main account alone.
      /// </summary>
      private void UpdateAllocation(int changedRow, int changedCol)
      {
         Row row = _grid.Rows[changedRow];
         BankMovementAllocation allocation = (BankMovementAllocation)row.UserData;
         if (changedCol == _grid.Cols["ColAccountTypeNumber"].Index)
         {
            IMainAccountType accountType = (IMainAccountType)_comboBoxAccountType.Selected;
            if (accountType != allocation.MainAccount.Type)
            {
               IMainAccount mainAccount = (IMainAccount)accountType.GetAvailableAccounts().First();
               SetAllocation(row, new BankMovementAllocation(allocation.BankMovement, mainAccount, 1M));
            }
         }
         else if (changedCol == _grid.Cols["ColAccountNumber"].Index)
         {
            IMainAccount mainAccount = (IMainAccount)_comboBoxAccount.Selected;
            if (mainAccount != allocation.MainAccount)
            {
               SetAllocation(row, new BankMovementAllocation(allocation.BankMovement, mainAccount, 1M));
            }
         }
         else if (changedCol == _grid.Cols["ColOpenItemNumber"].Index)
         {
            IOpenItemAccount openItem = (IOpenItemAccount)_comboBoxOpenItem.Selected;
            if (openItem != allocation.OpenItem)
            {
               if (openItem != null)
               {
                  SetAllocation(row, new BankMovementAllocation(allocation.BankMovement, openItem, 1M));
               }
               else
               {
                  IMainAccount mainAccount = allocation.MainAccount;
                  SetAllocation(row, new BankMovementAllocation(allocation.BankMovement, mainAccount, 1M));
               }
            }
         }
         RefreshRow(row);
      }

      private void UpdateAllowEdit()
      {
         // Judged on the original allocation: a row with an instruction stays read-only except for
         // its checkbox, even after its accounts change. Only the current row is updated.
         if (_grid.Row >= _grid.Rows.Fixed)
         {
            Row row = _grid.Rows[_grid.Row];
            BankMovementAllocation original = GetOriginalAllocation(row);
            row.AllowEditing = _grid.Col == _grid.Cols["ColSelect"].Index ||
                               original.Instruction == null;
         }
      }

      /// <summary>
      /// Keeps checked rows contiguous from the top: with one fixed row, checking row 3 checks rows
      /// 1 to 3, and unchecking row 3 unchecks every row below it.
      /// </summary>
      private void UpdateChecks(int rowIndex)
      {
         if ((bool)_grid[rowIndex, "ColSelect"])
         {
            // check all above
            for (int i = _grid.Rows.Fixed; i < rowIndex; i++)
            {
               _grid[i, "ColSelect"] = true;
            }
         }
         else
         {
            // uncheck all below
            for (int i = rowIndex + 1; i < _grid.Rows.Count; i++)
            {
               _grid[i, "ColSelect"] = false;
            }
         }
         UpdateAfterSelectedChanged();
      }

      private void UpdateComboBox(int row, int col)
      {
         // Only the three number columns load a combo box; other columns are left as they are.
         BankMovementAllocation allocation = (BankMovementAllocation)_grid.Rows[row].UserData;
         var type = allocation.MainAccount.Type;
         if (col == _grid.Cols["ColAccountTypeNumber"].Index)
         {
            _comboBoxAccountType.Selected = type;
         }
         else if (col == _grid.Cols["ColAccountNumber"].Index)
         {
            UpdateComboBoxAccount(type, allocation.MainAccount);
         }
         else if (col == _grid.Cols["ColOpenItemNumber"].Index)
         {
            UpdateComboBoxOpenItem(allocation.MainAccount, allocation.OpenItem);
         }
      }

      private void UpdateComboBoxAccount(IAccountType type, IMainAccount account)
      {
         // The inner test implies the outer one, so the list is refilled only when the account is
         // missing from it, with the type's unlocked accounts.
         if (_comboBoxAccountType.Selected as IAccountType != (_comboBoxAccount.Selected as IMainAccount)?.Type ||
            !_comboBoxAccount.GetValues().Contains(account))
         {
            if (!_comboBoxAccount.GetValues().Contains(account))
            {
               _comboBoxAccount.Clear();

               IAccount[] accounts = type.GetAvailableAccounts().Where(a => !a.IsLocked).ToArray();
               _comboBoxAccount.Add(accounts);
            }
         }
         // A locked account is never selected, as the refilled list leaves it out.
         if (_comboBoxAccount.Selected as IMainAccount != account && !account.IsLocked)
         {
            _comboBoxAccount.Selected = account;
         }
      }

      private void UpdateComboBoxAccountType()
      {
         _comboBoxAccountType.Clear();
         if (_mandatoryClient != null)
         {
            // Only main account types with the OpenItem flag are offered; with no client the list
            // stays empty.
            IEnumerable<IMainAccountType> types = _mandatoryClient.GetAvailableMainTypes().Where(t => t.OpenItem);
            _comboBoxAccountType.Add(types);
         }
      }

      /// <summary>
      /// Lists only unlocked open items of the given main account. Items with a balance come first:
      /// non-zero amounts before zero (false sorts first), each group by latest LastChange;
      /// balances of 20, 50 and 0 changed at times t3 &gt; t2 &gt; t1 respectively list 20, 50, 0.
      /// Items without balance follow by number, with only number and name filled.
      /// </summary>
      private void UpdateComboBoxOpenItem(IMainAccount mainAccount, IOpenItemAccount selectedOpenItem)
      {
         _comboBoxOpenItem.Clear();
         var unlockedOpenItems = _openItems
            .Where(p => p.Key.MainAccount == mainAccount && !p.Key.IsLocked)
            .ToList();
         var openItemsWithBalance = unlockedOpenItems
            .Where(p => p.Value != null)
            .OrderBy(p => p.Value.Amount == 0M)
            .ThenByDescending(p => p.Value.LastChange);
         var openItemsWithoutBalance = unlockedOpenItems
            .Where(p => p.Value == null)
            .Select(pair => pair.Key)
            .OrderBy(openItem => openItem.Number);
         foreach (var pair in openItemsWithBalance)
         {
            var openItem = pair.Key;
            var balance = pair.Value;
            _comboBoxOpenItem.Add(openItem, openItem.Number, openItem.Name,
               balance.DefaultAccountingUnit.ToString(balance.Amount),
               openItem.TermsStart.ToShortDateString(),
               TermOfPayment.ToString(openItem.GetAvailableTerms()));
         }
         foreach (var openItem in openItemsWithoutBalance)
         {
            _comboBoxOpenItem.Add(openItem, openItem.Number, openItem.Name);
         }
         _comboBoxOpenItem.Selected = selectedOpenItem;
      }

      private void UpdateContext()
      {
         // The update bracket groups the clear and sets into one change; the context always names
         // the selected allocation plus the object matching the current column pair.
         bool update = Context.BeginUpdate();
         Context.Clear();
         if (Selected != null)
         {
            Context.Set<Lib.BankMovementAllocation>(Selected);
            if (_grid.Col == _grid.Cols["ColAccountTypeNumber"].Index ||
                _grid.Col == _grid.Cols["ColAccountTypeName"].Index)
            {
               Context.Set<IAccountType>(Selected.MainAccount.Type);
            }
            else if (_grid.Col == _grid.Cols["ColAccountNumber"].Index ||
                     _grid.Col == _grid.Cols["ColAccountName"].Index)
            {
               Context.Set<IMainAccount>(Selected.MainAccount);
            }
            else if (_grid.Col == _grid.Cols["ColOpenItemNumber"].Index ||
                     _grid.Col == _grid.Cols["ColOpenItemName"].Index)
            {
               // An allocation without open item adds nothing for the open item columns.
               if (Selected.OpenItem != null)
               {
                  Context.Set<IOpenItemAccount>(Selected.OpenItem);
               }
            }
         }
         Context.EndUpdate(update);
      }
   }
}
