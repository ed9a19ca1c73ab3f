/*
 * Writes expenditure data into an Excel workbook through the ExcelExporterBase helpers, in one of
 * two layouts chosen by SelectedExport. Layout 1 is a single sheet of outlined rows: main groups,
 * optionally main-account subgroups, accountings and open-item details, each level closed by a Σ
 * sum row and a Δ row, with a grand total at the end. Any other value builds one sheet per main
 * group with numbered payment rows (the 623 region), reporting progress and checking for
 * cancellation. CurrentRowIndex is the shared cursor: each writer fills the current row and then
 * advances it. DynamicColumns, CompensationVisibility and SetCollapsed must be set before
 * WriteToExcel, because headers, row cells and fold states are all read from them during the
 * export.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.Win.C1FlexGrid;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportExpenditure.Properties;
using LanvaVan.Base.ReportsLib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.ReportExpenditure
{
    public sealed class ExcelExporterExpenditure : ExcelExporterBase
    {
        /// <summary>
        /// First worksheet column of the dynamic columns in the standard layout. The 23 fixed
        /// columns run from Number at 2 to Memo at 24, so dynamic column k (counting from 0) lands
        /// at 25 + k.
        /// </summary>
        private const int _INDEX_FIRST_DYNAMIC_COLUMN = 25;

        /// <summary>
        /// Counterpart for the 623 layout, whose six fixed columns fill columns 1 to 6.
        /// </summary>
        private const int _INDEX_FIRST_DYNAMIC_COLUMN_623 = 7;

        private readonly Expenditure _data;

        private readonly ReportParameterExpenditure _parameter;

        public ExcelExporterExpenditure(
            IAccountingUnit defaultAccountingUnit,
            ReportParameterExpenditure parameter,
            Expenditure data)
            : base(defaultAccountingUnit)
        {
            // Both arguments are checked before being stored. The data drives every row of either
            // layout, and the parameter supplies the header rows and the 623 date choice.
            Condition.ArgumentIsNotNull(parameter, nameof(parameter));
            Condition.ArgumentIsNotNull(data, nameof(data));

            _parameter = parameter;
            _data = data;
            // Starts empty, so without assigned entries both layouts write only their fixed
            // columns. The dictionary's enumeration order sets both the header captions and the
            // cell order in each row.
            DynamicColumns = new Dictionary<string, ReportColumnProxy>();
        }

        /// <summary>
        /// Its set values are listed in the restriction row of the report header.
        /// </summary>
        public CompensationVisibility CompensationVisibility { get; set; }

        public Dictionary<string, ReportColumnProxy> DynamicColumns { get; set; }

        /// <summary>
        /// Progress is enforced for every export except layout 1, which matches the branch in
        /// WriteToExcel that runs the per-group 623 loop.
        /// </summary>
        protected override bool EnforceWithProgress => SelectedExport > 1;

        public ReportParameterExpenditure ReportParameter => _parameter;

        /// <summary>
        /// Holds the items the user folded; the code looks for AccountOption, IMainAccount,
        /// ExpenditureAccounting and IOpenItemAccount entries. It must be set through SetCollapsed
        /// before a standard export, because the Enumerable.OfType calls on it throw on null.
        /// </summary>
        private List<object> _collapsed;

        /// <summary>
        /// Stays null unless documents were exported in WriteToExcel. It is passed on to every
        /// dynamic-column write.
        /// </summary>
        private DocumentExportResult _documentExportResult;

        public void SetCollapsed(List<object> collapsed)
        {
            _collapsed = collapsed;
        }

        public override void WriteToExcel(string file)
        {
            // The workbook must exist before either layout creates a sheet.
            CreateWorkBook(file);

            var exportHelper = new ExcelExportDocumentExporterUtil(DynamicColumns, VisibleColumns.ToArray());
            // Document export is skipped in print preview. When it runs, it runs before any row is
            // written, so its result is already available to WriteDynamicColumns.
            if (!IsPrintPreview && exportHelper.IsDocumentExportRequested())
            {
                _documentExportResult = exportHelper.ExportDocuemnts(_data.GetAllAccountingCircles().ToArray(), ExportDirectory, ReportParameter.ParentForm);
            }

            // 1 selects the single-sheet outline layout; any other value builds one 623 sheet per
            // main group.
            if (SelectedExport == 1)
            {
                CreateStandardReport(); 
            }
            else
            {
                CreateReport623A();
            }
            // Save also runs after a cancelled 623 loop, so the sheets built so far are kept.
            Save();
        }

        private void CreateStandardReport()
        {
            CreateWorksheet(Resources.AccessCaption);
            // Header rows start in column 2 because WriteColumnsHeaderRows hides column 1 in this
            // layout.
            WriterReportHeaderRows(column: 2);

            WriteColumnsHeaderRows();

            // The argument is the last header row, since the cursor already sits on the first data
            // row.
            RepeatRowsUntil(CurrentRowIndex - 1);

            var firstRowGroupSum = CurrentRowIndex; // start first group sum row

            // write detail rows
            foreach (ExpenditureGroup mainGroup in _data.GetMainGroups())
            {
                // Group row (1./100 Betrieblicher Aufwand)
                SetOutlineLevel(1, 0, false, false);
                // The main group header sits at outline level 0. Its debit and credit cells are
                // filled later by WriteGroupSumRow from the group's Σ row.
                WriteStrings(2, mainGroup.Number, mainGroup.Name);

                // Remembered so that the group's Σ row can count back to it.
                var currentRowGroup = CurrentRowIndex;
                CurrentRowIndex++;

                WriteGroupAccountings(mainGroup, currentRowGroup);
            }
            
            SetOutlineLevel(1, 0, false, false);
            WriteStrings(2, "Σ");
            // Together with firstRowGroupSum this spans every row written by the group loop:
            // headers, details, Σ and Δ rows of all groups. The criterion value passed to both
            // SUMIF writers depends on whether the data uses the standard grouping.
            var lastRowGroupSum = CurrentRowIndex - 1; // end of the summary group rows
            var group = _data.Grouping.IsStandardGrouping() ? 6 : 8;
            WriteSumIfFormula(CurrentRowIndex, 21, firstRowGroupSum, lastRowGroupSum, group, 22);
            WriteSumIfFormula(CurrentRowIndex, 22, firstRowGroupSum, lastRowGroupSum, group, 21);
            FormatAsSubtotal();
            // summ is the grand-total row; the cursor moves past it to the Δ row.
            var summ
                = CurrentRowIndex++; // skip sum row

            var diffRow = summ; // prepare to write a diff row

            // new summary
            SetOutlineLevel(1, 0, false, false);
            // The Δ row's two formulas both read the Σ row above it, the second with columns 21
            // and 22 swapped, so debit and credit each get their own positive-only result.
            WriteStrings(2, "Δ");

            // write diff formulas
            WriteDiffFormulaPositiveOnly(CurrentRowIndex, 21, diffRow, 22, diffRow, 21);
            WriteDiffFormulaPositiveOnly(CurrentRowIndex, 22, diffRow, 21, diffRow, 22);
            SetCurrencyFormat(CurrentRowIndex, 21, CurrentRowIndex, 22);
            FormatAsSubtotal();
            CurrentRowIndex++; // end of summary fragment

            // set visibility of the columns
            SetColumnVisibility(2, Columns.Select(IsVisibleColumn).ToArray());

        }
        
        /// <summary>
        /// First header row, one caption per worksheet column starting at 2. A caption repeated for
        /// two neighbours (creation user, account type, account, contra account type, contra
        /// account) becomes one horizontally merged cell over the Login/Name or Number/Name pair of
        /// row 2. Dynamic captions follow in dictionary order.
        /// </summary>
        private IEnumerable<string> GetColumnHeadersRow1() =>
            new[]
            {
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameNumber,
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameName,
                LanvaVan.Base.Lib.Properties.Resources.DisplayNameJournal,

                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameUserCreation, LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameUserCreation,
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameTimeCreation,
                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingDate, LanvaVan.Base.Lib.Properties.Resources.DisplayNameDocumentDate,
                Resources.CaptionColumnClearing,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameDocumentNumber, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingText,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountType, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountType,
                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccount, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccount,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameContraAccountType,LanvaVan.Base.Lib.Properties.Resources.DisplayNameContraAccountType,
                LanvaVan.Base.Lib.Properties.Resources.DisplayNameContraAccount, LanvaVan.Base.Lib.Properties.Resources.DisplayNameContraAccount,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingSideDebit, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingSideCredit,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingRowAccountText, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingMemo
            }.Concat(DynamicColumns.Select(p => p.Value.Caption));
        /// <summary>
        /// Second header row, the same length as the first. Where its caption equals row 1, the two
        /// cells are merged vertically; elsewhere it names the sub column.
        /// </summary>
        private IEnumerable<string> GetColumnHeadersRow2() =>
            new[]
            {
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameNumber,
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameName,
                LanvaVan.Base.Lib.Properties.Resources.DisplayNameJournal,

                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameLogin, LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameName,
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameTimeCreation,
                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingDate, LanvaVan.Base.Lib.Properties.Resources.DisplayNameDocumentDate,
                Resources.CaptionColumnClearing,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameDocumentNumber, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingText,
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameNumber, LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameName,
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameNumber, LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameName,

                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameNumber, LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameName,
                LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameNumber, LanvaVan.MelnoFen.Lib.Properties.Resources.DisplayNameName,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingSideDebit, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingSideCredit,

                LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingRowAccountText, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountingMemo
            }.Concat(DynamicColumns.Select(p => p.Value.Caption));
        
        /// <summary>
        /// Delegates to the grouping, passing the level a row takes by default.
        /// </summary>
        private int GetOutlineLevel(Grouping grouping, int @default) 
            => grouping.GetOutlineLevel(@default);
        /// <summary>
        /// Writes the clearing date into one cell of the current row, and a missing date is passed
        /// as its type's default value. The cell is italic when the accounting is inconclusive.
        /// Both layouts use this method.
        /// </summary>
        private void WriteClearingDate(int column, ExpenditureAccounting accounting)
        {
            WriteDates(column, accounting.ClearingDate ?? default);

            if (accounting.IsInconclusive)
            {
                FormatItalic(CurrentRowIndex, column, CurrentRowIndex, column);
            }
        }
        
        private void WriteColumnsHeaderRows()
        {
            // Both rows start at column 2 and return their row indices for the merges below.
            var row1 = WriteHeaderRowColumns(2, GetColumnHeadersRow1().ToArray());
            var row2 = WriteHeaderRowColumns(2, GetColumnHeadersRow2().ToArray());

            // merge down columns of the header rows (one column only)

            MergeV(row1, row2, 2);
            MergeV(row1, row2, 3);
            MergeV(row1, row2, 4); // Journal

            // Columns 7 to 12 (creation time, both dates, clearing, document number, accounting
            // text) carry the same caption in both rows.
            MergeV(row1, row2, 7);
            MergeV(row1, row2, 8);
            MergeV(row1, row2, 9);
            MergeV(row1, row2, 10);
            MergeV(row1, row2, 11);
            MergeV(row1, row2, 12);

            // Debit and credit amount columns.
            MergeV(row1, row2, 21);
            MergeV(row1, row2, 22);

            MergeV(row1, row2, 23);

            MergeV(row1, row2, 24);

            // Dynamic columns start at 25; with three of them, columns 25, 26 and 27 are merged.
            for (var i = 1; i <= DynamicColumns.Count; i++) 
                MergeV(row1, row2, 24 + i);

            // some column merged in theirs cells of the colum
            MergeH(row1, 5, 6);
            MergeH(row1, 13, 14);
            MergeH(row1, 15, 16);
            MergeH(row1, 17, 18);
            MergeH(row1, 19, 20);

            // The 23 values after the leading 2 match the 23 fixed columns.
            SetColumnWidths(
                2,
                10,
                30,
                8,
                12,
                15,
                18,
                12,
                12,
                12,
                26,
                15,
                10,
                30,
                10,
                30,
                10,
                30,
                10,
                30,
                15,
                15,
                30,
                30
            );

            // Dynamic widths start at 25, right after the fixed columns.
            SetColumnsWidthDynamicColumns(_INDEX_FIRST_DYNAMIC_COLUMN, DynamicColumns);

            // Column 1 carries nothing in this layout and is hidden.
            HideColumns(1);
        }

        /// <summary>
        /// Writes each dynamic column into consecutive cells from columnIndex, in the same
        /// dictionary order as the header captions. A cell therefore lands under its caption only
        /// while DynamicColumns stays unchanged between header and rows.
        /// </summary>
        private void WriteDynamicColumns(int columnIndex, AccountingCircle accountingCircle)
        {
            foreach (var item in DynamicColumns)
                this.WriteDynamicColumn(item.Key, columnIndex++, item.Value, accountingCircle, _documentExportResult);
        }

        /// <summary>
        /// Writes all rows of a main group below its header. With additional main-account grouping
        /// there is one subgroup per main account; otherwise the accountings are written directly.
        /// The group's Σ and Δ rows follow at outline level 1.
        /// </summary>
        private void WriteGroupAccountings(ExpenditureGroup mainGroup, int currentRowGroup)
        {
            if (mainGroup.Grouping.IsAdditionalByMainAccountGrouping())
            {
                // additional main account grouping

                foreach (var group in mainGroup.GetGroupsByMainAccount())
                    WriteGroupMainAccount(group.Key, mainGroup);
            }
            else
            {
                // standard grouping
                WriteGroupAccountings(mainGroup.GetGroupAccountings().ToArray(),
                    _collapsed.OfType<AccountOption>().Contains(mainGroup.AccountOption));
            }
            
            // The main group's Σ and Δ rows fold only with the main group itself, not with its
            // accounts.
            WriteGroupSumRow(currentRowGroup,
                _collapsed.OfType<AccountOption>().Contains(mainGroup.AccountOption), 1, true);
        }

        /// <summary>
        /// Writes the subgroup for one main account inside a main group. It folds when either the
        /// main group or this account is in the collapsed list.
        /// </summary>
        private void WriteGroupMainAccount(IMainAccount account, ExpenditureGroup mainGroup)
        {
            var accountFold = _collapsed.OfType<AccountOption>().Contains(mainGroup.AccountOption)
                              || _collapsed.OfType<IMainAccount>().Contains(account);

            // write header row of subgroup
            SetOutlineLevel(1, 1, accountFold);
            WriteStrings(2, account.Number, account.Name);
            // Header row index, kept for the Σ row count.
            var currentRowAccount = CurrentRowIndex++;

            // write accountings
            WriteGroupAccountings(mainGroup.GetGroupAccountings(account).ToArray(), accountFold);

            // Unlike the header and the accountings, these Σ and Δ rows fold only when the account
            // itself is collapsed. They also sit one level deeper than those of the main group.
            WriteGroupSumRow(currentRowAccount, _collapsed.OfType<IMainAccount>().Contains(account), 2, false);
        }

        /// <summary>
        /// Writes one detail row per accounting, plus nested open-item blocks for groupings with
        /// open-item details. Columns follow the header: journal and creation user in 4 to 6, time
        /// 7, dates 8 and 9, clearing 10, document 11 and 12, account 13 to 16, contra side 17 to
        /// 20, amount 21 or 22, texts 23 and 24.
        /// </summary>
        private void WriteGroupAccountings(ExpenditureAccounting[] expenditureAccountings,
            bool collapsedGroup)
        {
            var grouping = _data.Grouping;

            foreach (var accounting in expenditureAccountings)
            {
                var circle = accounting.AccountingCircle;

                SetOutlineLevel(1, GetOutlineLevel(grouping, 1), collapsedGroup);
                WriteStrings(4, accounting.Journal, circle.UserCreation.Login, circle.UserCreation.ToString());
                WriteTimeStamps(7, circle.TimeCreation);
                WriteDates(8, circle.AccountingDate, circle.DocumentDate);
                // The clearing cell stays empty for accountings that are not cleared.
                if (accounting.IsClear)
                {
                    WriteClearingDate(10, accounting);
                }
                WriteStrings(11, circle.DocumentNumber, circle.Text);
                WriteStrings(13, accounting.MainAccount.Type.Number, accounting.MainAccount.Type.Name,
                    accounting.MainAccount.Number, accounting.MainAccount.Name);

                WriteStrings(17, accounting.ContraAccountTypeNumber, accounting.ContraAccountTypeName, accounting.ContraAccountNumber,
                    accounting.ContraAccountName);

                // amount
                if (accounting.Side == AccountingSide.Debit)
                {
                    // Only one amount column is filled per row: Debit goes into 21 for debit-side
                    // accountings, and Credit into 22 otherwise.
                    WriteCurrencies(21, accounting.Debit);
                }
                else
                {
                    WriteCurrencies(22, accounting.Credit);
                }

                WriteStrings(23, accounting.Text, circle.Memo);
                WriteDynamicColumns(_INDEX_FIRST_DYNAMIC_COLUMN, circle);

                // The open items under this row fold when its group, the accounting itself or its
                // main account is collapsed.
                var accountingFold = collapsedGroup
                                      || _collapsed.OfType<ExpenditureAccounting>().Contains(accounting)
                                      || _collapsed.OfType<IMainAccount>().Contains(accounting.MainAccount);

                // write open items details rows
                var currentRow
                    = CurrentRowIndex++;
                if (grouping.IsGroupingWithOpDetails())
                {
                    foreach (var openItem in accounting.GetOpenItems())
                    {
                        // The open-item header row sits at level 2 by default and is coloured and
                        // formatted as a subtotal. Its amount cells get the SUMIF formula written
                        // after its details.
                        SetOutlineLevel(1, GetOutlineLevel(grouping, 2), accountingFold);
                        WriteStrings(2, openItem.OpenItem.Number, openItem.OpenItem.Name);
                        SetColor(CurrentRowIndex, Constants.ColorOpenItem);
                        FormatAsSubtotal();
                        currentRow = CurrentRowIndex++;

                        // The header-row formula counts only the detail rows. With the header at
                        // row 20 and three detail rows 21 to 23, the cursor stands at 24 after the
                        // loop, so the count is 24 - 20 - 1 = 3.
                        var rowAccountsFirstIndex = currentRow;
                        // The details also fold when the open item itself is collapsed.
                        var openItemFolding = accountingFold || _collapsed.OfType<IOpenItemAccount>().Contains(openItem.OpenItem);
                        // write group detail rows
                        foreach (var accountDisplay in openItem.GetDisplayRowAccounts())
                        {
                            // The cast throws InvalidCastException for accounting rows of any
                            // other type.
                            var other = (AccountingCircleRow)accountDisplay.AccountingRow;
                            var otherCircle = other.AccountingCircle;

                            SetOutlineLevel(1, GetOutlineLevel(grouping, 3), openItemFolding);
                            WriteStrings(4, other.Journal.ToString(), otherCircle.UserCreation.Login, otherCircle.UserCreation.ToString());
                            WriteTimeStamps(7, otherCircle.TimeCreation);
                            WriteDates(8, otherCircle.AccountingDate, otherCircle.DocumentDate);
                            WriteStrings(11, otherCircle.DocumentNumber, otherCircle.Text);

                            WriteStrings(13, accountDisplay.Account.Type.Number,
                                accountDisplay.Account.Type.Name, accountDisplay.Account.Number, accountDisplay.Account.Name);

                            WriteStrings(17, accountDisplay.ContraAccount.Type.Number,
                                accountDisplay.ContraAccount.Type.Name, accountDisplay.ContraAccount.Number, accountDisplay.ContraAccount.Name);

                            // amount
                            WriteCurrencies(accountDisplay.Side == AccountingSide.Debit ? 21 : 22, other.Amount);
                            WriteStringWrapIfVisible(23, "ColumnAccountingText", accountDisplay.Text);
                            WriteStringWrapIfVisible(24, "ColumnMemo", otherCircle.Memo);

                            WriteDynamicColumns(_INDEX_FIRST_DYNAMIC_COLUMN, otherCircle);

                            SetColor(CurrentRowIndex, Constants.ColorOpenItem);
                            currentRow = CurrentRowIndex++;
                        }

                        // write sum row
                        WriteSumIfFormulas(rowAccountsFirstIndex, 21, GetOutlineLevelForSumValues(grouping, 3),
                            CurrentRowIndex - rowAccountsFirstIndex - 1, 2);

                        SetOutlineLevel(1, GetOutlineLevel(grouping, 3), openItemFolding);
                        WriteStrings(2, "Σ");

                        // The bottom Σ row counts one row more than the header formula, so its
                        // count reaches back to the open-item header row, which is not summed. In
                        // the example above, the count is 4.
                        WriteSumIfFormulasBottom(CurrentRowIndex, 21, GetOutlineLevelForSumValues(grouping, 3),
                            CurrentRowIndex - rowAccountsFirstIndex, 2);
                        
                        FormatAsSubtotal();
                        FormatAsDetailData();
                        SetColor(CurrentRowIndex, Constants.ColorOpenItem);
                        currentRow = CurrentRowIndex++;

                        // write diff row
                        var diffRow = currentRow; // prepare to write a diff row
                        // The open item's Δ row reads the Σ row just written, the same way as the
                        // group Δ rows.
                        SetOutlineLevel(1, GetOutlineLevel(grouping, 3), openItemFolding);
                        WriteStrings(2, "Δ");
                        
                        WriteDiffFormulaPositiveOnly(CurrentRowIndex, 21, diffRow, 22, diffRow, 21);
                        WriteDiffFormulaPositiveOnly(CurrentRowIndex, 22, diffRow, 21, diffRow, 22);


                        SetCurrencyFormat(CurrentRowIndex, 21, CurrentRowIndex, 22);
                        FormatAsSubtotal();
                        FormatAsDetailData();
                        SetColor(CurrentRowIndex, Constants.ColorOpenItem);
                        currentRow = CurrentRowIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Returns exactly what GetOutlineLevel returns for the same arguments.
        /// </summary>
        private int GetOutlineLevelForSumValues(Grouping grouping, int defaultValue)
        {
            return GetOutlineLevel(grouping, defaultValue);
        }

        /// <summary>
        /// Closes a main group (outlineLevel 1, isExpenditureMainGroup true) or a main-account
        /// subgroup (level 2, false) with a Σ row and a Δ row. It also fills the group header row's
        /// debit and credit cells from the Σ row.
        /// </summary>
        private void WriteGroupSumRow(int rowGroup, bool collapsedGroup, int outlineLevel, bool isExpenditureMainGroup)
        {
            var grouping = _data.Grouping;

            // Through the post-increment, the Σ row passes 5 to SetOutlineLevel and the Δ row
            // passes 6. Main groups under additional main-account grouping use 7 and 8 instead.
            var columnName = 5;

            if (grouping.IsAdditionalByMainAccountGrouping() && isExpenditureMainGroup)
                columnName = 7;

            SetOutlineLevel(1, outlineLevel, collapsedGroup, true, columnName++);
            WriteStrings(2, "Σ");
            // The row count reaches back to the group header row, which is not summed, because its
            // balance refers to this row. For example, a header at row 10 with the Σ row at row 15
            // gives a count of 5 and sums rows 11 to 14.
            WriteSumIfFormulasBottom(CurrentRowIndex, 21, outlineLevel, CurrentRowIndex - rowGroup,  2);
            FormatAsSubtotal();
            // The group header row gets the positive-only results of this Σ row's columns 21 and
            // 22, one per side, the second call with the columns swapped.
            WriteDiffFormulaPositiveOnly(rowGroup, 21, CurrentRowIndex, 21, CurrentRowIndex, 22);
            WriteDiffFormulaPositiveOnly(rowGroup, 22, CurrentRowIndex, 22, CurrentRowIndex, 21);
            SetCurrencyFormat(rowGroup, 21, rowGroup, 22);


            //diff row

            var diffRow = CurrentRowIndex++; // prepare to write a diff row
            // Uses the incremented column value from the Σ row.
            SetOutlineLevel(1, outlineLevel, collapsedGroup, true, columnName);
            WriteStrings(2, "Δ");

            // write diff formulas
            WriteDiffFormulaPositiveOnly(CurrentRowIndex, 21, diffRow, 22, diffRow, 21);
            WriteDiffFormulaPositiveOnly(CurrentRowIndex, 22, diffRow, 21, diffRow, 22);
            SetCurrencyFormat(CurrentRowIndex, 21, CurrentRowIndex, 22);
            FormatAsSubtotal();
            // Leaves the cursor on the row after Δ, ready for the next group.
            CurrentRowIndex++;
        }

        /// <summary>
        /// Writes the title and parameter rows from the given column (2 in the standard layout, 1
        /// on each 623 sheet), followed by a blank row.
        /// </summary>
        private void WriterReportHeaderRows(int column)
        {
            WriteHeaderRow(column, Resources.AccessCaption + " " + ReportParameter.MandatoryClient);
            WriteDetailRowAssessment(column, _parameter.Assessment);
            WriteDetailRowMandatoryClient(column, _parameter.MandatoryClient);
            WriteDetailRow(column, LanvaVan.Base.Lib.Properties.Resources.DisplayNameAccountType, _parameter.AccountType.ToString());

            if (_parameter.IsExplicitAccountingUnit)
                WriteDetailRowAccountingUnit(column, _parameter.ExplicitAccountingUnit);

            // Filter rows appear only when their list is non-empty.
            if (_parameter.FilterLeft.Any())
                WriteDetailRow(column, "Filter", _parameter.FilterLeft.Select(a => a.ToString()).Concat(", "));

            if (_parameter.FilterRight.Any())
                WriteDetailRow(column, "Filter Gegenseite", _parameter.FilterRight.Select(a => a.ToString()).Concat(", "));

            WriteDetailRowTransactionData(column, _parameter.TransactionData);
            WriteDetailRowPeriod(column, _parameter.Begin, _parameter.End);

            // Lists the display name of each CompensationVisibility value contained in the current
            // setting, in the ascending value order that Enum.GetValues returns.
            WriteDetailRow(column, "Einschränkung",
                Enum.GetValues(typeof(CompensationVisibility)).OfType<CompensationVisibility>()
                    .Where(cv => CompensationVisibility.Contains(cv)).Select(cv => cv.ToDisplayName()).Concat(", "));

            // Blank separator row.
            CurrentRowIndex++;
        }

        #region report.623A

        /// <summary>
        /// True only for export 3 with an equalization date set. In that case the 623 date column
        /// shows that date instead of each accounting's clearing date.
        /// </summary>
        private bool IsReportCustom623A
        {
            get
            {
                if (SelectedExport == 3)
                {
                    return ReportParameter.EqualizationDate.HasValue;

                }
                return false;
            }
        }
        /// <summary>
        /// Builds one worksheet per main group and reports progress as current out of maximum
        /// groups. A cancellation stops before the next group, so sheets already built stay in the
        /// workbook.
        /// </summary>
        private void CreateReport623A()
        {
            var groups = _data.GetMainGroups();
            var maximum = groups.Count;
            var current = 0;

            foreach (var group in groups)
            {
                if (IsCancellationPending())
                {
                    break;
                }

                ReportProgress(maximum, ++current,
                    string.Format(Resources.TextReport623Progress, group.Number, group.Name));

                ReportExpenditureGroup(group);
            }
        }

        /// <summary>
        /// Six fixed columns 1 to 6 (running number, payment date, recipient, payment text, amount,
        /// total), followed by the dynamic captions from column 7.
        /// </summary>
        private IEnumerable<string> Get623ColumnHeadersRow1() =>
            new[]
            {
                Resources.CaptionColumnContinuousNumber1, Resources.CaptionColumnDatePayment1, Resources.CaptionColumnRecipient, Resources.CaptionColumnPaymentText,
                Resources.CaptionColumnAmount, Resources.CaptionColumnTotal,
            }.Concat(DynamicColumns.Select(p => p.Value.Caption));

        /// <summary>
        /// The two rows differ only in the running-number and payment-date captions, so columns 1
        /// and 2 are not merged.
        /// </summary>
        private IEnumerable<string> Get623ColumnHeadersRow2() =>
            new[]
            {
                Resources.CaptionColumnContinuousNumber2, Resources.CaptionColumnDatePayment2, Resources.CaptionColumnRecipient, Resources.CaptionColumnPaymentText,
                Resources.CaptionColumnAmount, Resources.CaptionColumnTotal,
            }.Concat(DynamicColumns.Select(p => p.Value.Caption));

        /// <summary>
        /// Each sheet has its own header rows and a running number that restarts at 1.
        /// </summary>
        private void ReportExpenditureGroup(ExpenditureGroup group)
        {
            CreateWorksheet(group.Number + " - " + group.Name);
            ConfigurePortrait(80);

            WriterReportHeaderRows(1);
            Write623ColumnsHeaderRow();
            // Unlike the standard layout, the repeat range ends at the cursor row itself.
            RepeatRowsUntil(CurrentRowIndex);

            var counterDocument = 0;
            var firstRowIndex = CurrentRowIndex;

            foreach (var accounting in group.GetGroupAccountings())
            {
                WriteRow623(accounting, ++counterDocument);
            }

            // Written after all rows, with the first data row and the last written row
            // CurrentRowIndex - 1. For a group with no accountings, that last row is one above the
            // first.
            WriteSumRowFormula(firstRowIndex, 6, 5, firstRowIndex, CurrentRowIndex - 1);

            // Calculates the formulas through EPPlus, so the computed values are stored in the
            // sheet.
            Workbook.Calculate(); 
            SetVisibility623DynamicColumns();
        }

        /// <summary>
        /// Visibility flags start at column 7, one per dynamic column in dictionary order; the
        /// fixed columns are not touched here.
        /// </summary>
        private void SetVisibility623DynamicColumns()
        {
            SetColumnVisibility(7, DynamicColumns.Select(p => IsVisibleColumn(p.Key)).ToArray());
        }

        private void Write623ColumnsHeaderRow()
        {
            var row1 = WriteHeaderRowColumns(1, Get623ColumnHeadersRow1().ToArray());
            var row2 = WriteHeaderRowColumns(1, Get623ColumnHeadersRow2().ToArray());

            MergeV(row1, row2, 3);
            MergeV(row1, row2, 4);
            MergeV(row1, row2, 5);
            MergeV(row1, row2, 6);

            // Dynamic columns from 7 onward are merged like the fixed columns 3 to 6.
            for (var i = 0; i < DynamicColumns.Count; i++)
                MergeV(row1, row2, 7 + i);

            // Six widths, one for each fixed column.
            SetColumnWidths(18, 18, 30, 30, 15, 15);
            SetColumnsWidthDynamicColumns(7, DynamicColumns);
        }

        /// <summary>
        /// Writes the report's equalization date instead of the accounting's clearing date, in
        /// italics for inconclusive accountings just like WriteClearingDate. The condition fails
        /// when no date is set, which IsReportCustom623A rules out for the only caller.
        /// </summary>
        private void WriteCustomEqualizationDate(int column, ExpenditureAccounting accounting)
        {
            Condition.IsValidOperationIf(ReportParameter.EqualizationDate.HasValue);

            WriteDates(column, ReportParameter.EqualizationDate ?? default);

            if (accounting.IsInconclusive)
            {
                FormatItalic(CurrentRowIndex, column, CurrentRowIndex, column);
            }
        }

        /// <summary>
        /// Writes one 623 row: running number in 1, date in 2, contra account name and circle text
        /// in 3 and 4, amount in 5, and dynamic columns from 7. Column 6 is not written here.
        /// </summary>
        private void WriteRow623(ExpenditureAccounting accounting, int documentNumber)
        {
            WriteDecimals(1, documentNumber);
            
            if (IsReportCustom623A)
            {
                WriteCustomEqualizationDate(2, accounting);
            }
            else
            {
                WriteClearingDate(2, accounting);
            }

            WriteStrings(3, accounting.ContraAccountName, accounting.AccountingCircle.Text);
            WriteCurrencies(5, accounting.Amount);
            WriteDynamicColumns(7, accounting.AccountingCircle);
            CurrentRowIndex++;
        }

        #endregion
    }
}
