/*
 * Drives the expenditure report in two ways. One is the real form, opened by its menu plugin, run
 * by a reflected click and pumped until its data exists. The other is Expenditure objects that
 * Data fills directly for the rule facts. Circle and Row build circles in memory, and Data appends
 * them to the queried ones, so grouping and summing can be checked on known numbers without
 * writing to the database. The form facts read their results through GetData, child controls found
 * by name, and form properties, and close the form at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportExpenditure;
using LanvaVan.MelnoFen.Lib;
using OfficeOpenXml;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> Part 001, the expenditure report, on tests/data/lanvavan.sql: its jobs through the program's plugins, then its rules. </summary>
    [Collection("Database")]
    public class ExpenditureTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _db;
        private readonly IPluginModelFacade _facade;

        /// <summary>
        /// Runs for every fact, because xUnit builds the class again for each one.
        /// </summary>
        public ExpenditureTests(DatabaseFixture db)
        {
            _db = db;
            _facade = db.Get<IPluginModelFacade>();
            Assert.True(db.Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
        }

        /// <summary>
        /// Single throws unless exactly one account type of the fixture's client has this number.
        /// </summary>
        private IAccountType Type(string number) => _db.Client.GetAvailableAccountTypes().Single(t => t.Number == number);

        /// <summary>
        /// Searches the whole control tree and requires exactly one match, so a missing or
        /// duplicated control name fails the fact here.
        /// </summary>
        private static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary> Opens the report from its menu plugin, chooses the grouping type and period and runs it until the grid is built. </summary>
        private FormExpenditure Run(string type, DateTime begin, DateTime end)
        {
            var form = _db.Kernel.GetPlugin<PluginReportExpenditure>().Show();
            // The fixture's main window is never shown, so the window handle that the loading thread
            // reports back to is made here.
            Assert.NotEqual(IntPtr.Zero, form.Handle);
            Find<ControlSettingsExpenditure>(form, "_controlSettings").AccountType = Type(type);
            // Set before the run; facts that need another visibility change it on the returned
            // form.
            form.CompensationVisibility = CompensationVisibility.ClearedInPeriod;
            form.Begin = begin;
            form.End = end;
            // Confirms that the form takes its settings as complete before the click.
            Assert.True(form.CanDemandAccountingCircles);
            // Nor can the hidden button take a real click (PerformClick).
            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Find<Button>(form, "_buttonExecute"), new object[] { EventArgs.Empty });
            // Polls at most 3000 times with 10 ms sleeps, about 30 seconds plus message pumping,
            // until GetData is no longer null. DoEvents lets the UI thread handle what the loader
            // posts back. On timeout the form comes back with null data and the caller's asserts
            // fail.
            for (var i = 0; i < 3000 && form.GetData() == null; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return form;
        }

        /// <summary> The report's data as the plugin loads it: the circles of the period and every circle booking their open items. </summary>
        private Expenditure Data(string type, DateTime begin, DateTime end, params AccountingCircle[] extra)
        {
            // The second argument is null, and the two filter lists are empty.
            var data = new Expenditure(Type(type), null, begin, end, new List<IAccount>(), new List<IAccount>());
            var transactionData = _db.Get<IPluginTransactionDataFacade>();
            var query = new QueryByDateFieldParameter(_db.Client, null, TransactionDataEnum.Original, begin, end);
            // Filters by account type rather than by one account, so circles on any account of the
            // type load; extra in-memory circles are then appended.
            query.Add(new AccountFilter(Type(type), true));
            data.AddRange(transactionData.GetAccountingCircles(query).Concat(extra));
            // The open-item circles come from a query with only the client set, not the report
            // period. That is how a payment after the period can still give the clearing date: the
            // Q1 2025 invoice gets 10 Apr 2025.
            data.AddRangeOpenItemCircles(transactionData.GetAccountingCircles(new QueryByDateFieldParameter(_db.Client)));
            return data;
        }

        /// <summary> A booked-looking circle with one row per (amount, debit accounts, credit accounts). </summary>
        private AccountingCircle Circle(DateTime date, params Tuple<decimal, string[], string[]>[] rows)
        {
            // The circle is not persisted, and every circle made here has the document number T-1.
            var circle = new AccountingCircle(_facade.Default<IAccountingUnit>(), null, _facade.Default<IDocumentType>(), _db.Get<IPluginAuth>().Current);
            circle.Add(new AccountingCircleData(date, date, "T-1", "Test", string.Empty, circle.UserCreation));
            foreach (var r in rows)
            {
                // The amount is used for both amount arguments, and each listed account is added
                // to its side.
                var row = new AccountingCircleRow(circle, r.Item1, circle.AccountingUnit, r.Item1);
                circle.Add(row);
                row.Add(AccountingSide.Debit, r.Item2.Select(_db.Account).ToArray());
                row.Add(AccountingSide.Credit, r.Item3.Select(_db.Account).ToArray());
            }
            return circle;
        }

        /// <summary>
        /// Splits on spaces, so "4200 100" puts both 4200 and 100 on one side of the row.
        /// </summary>
        private static Tuple<decimal, string[], string[]> Row(decimal amount, string debit, string credit) =>
            Tuple.Create(amount, debit.Split(' '), credit.Split(' '));

        [Fact]
        public void MenuOpensTheReportWithClientPeriodsAndTheRunBuildsTheGrid()
        {
            var form = Run("KST", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));

            // Client 1000, the unit Euro and the period entry Vorjahr show that the menu plugin
            // gave the form its client, defaults and period list.
            Assert.Equal("1000", form.MandatoryClient.Number);
            Assert.Equal("Euro", form.DefaultAccountingUnit.Name);
            Assert.Contains("Vorjahr", Find<ComboBox>(form, "_comboBoxDatePeriods").Items.Cast<object>().Select(p => p.ToString()));
            // For KST in 2025 the groups are "-" and 100, in that order.
            Assert.Equal(new[] { "-", "100" }, form.GetData().GetMainGroups().Select(g => g.Number));
            Assert.True(Find<Button>(form, "_buttonExport").Enabled && Find<Button>(form, "_buttonPrint").Enabled);
            Assert.True(_db.Get<IPluginAuth>().Access("report/groupedaccount/1execute"));

            // A booking anywhere runs the open report again.
            var before = form.GetData();
            using (var scope = new System.Transactions.TransactionScope())
            {
                // The booked circle is dated 2027, outside the report period, yet the open form
                // still reloads.
                _db.Get<IPluginTransactionDataFacade>().Book(new List<AccountingCircle> { Circle(new DateTime(2027, 1, 4), Row(10m, "4200 100", "1200")) });
                scope.Complete();
            }
            // Compares by reference, so the loop ends once a reload replaces the data object, or
            // after about 30 seconds.
            for (var i = 0; i < 3000 && form.GetData() == before; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.NotSame(before, form.GetData());
            form.Close();
        }

        [Fact]
        public void DraftWithANewOpenItemIsNotCleared()
        {
            var form = Run("SK", new DateTime(2026, 3, 1), new DateTime(2026, 3, 31));
            // Changing the visibility after the run is enough; GetData below reflects it without
            // another click.
            form.CompensationVisibility = CompensationVisibility.NotCleared;

            // The draft RE-2026-002 in the 4200 group has no clearing date, and its single open
            // item carries a credit of 230.
            var draft = form.GetData().GetMainGroups().Single(g => g.Number == "4200").GetGroupAccountings().Single(a => a.AccountingCircle.DocumentNumber == "RE-2026-002");
            Assert.Null(draft.ClearingDate);
            Assert.Equal(230m, draft.GetOpenItems().Single().Credit);
            form.Close();
        }

        [Fact]
        public void ToolStripsRebuildTheGridAndKeepExpandedNodes()
        {
            var form = Run("KST", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            var control = Find<ControlExpenditure>(form, "_controlExpenditure");
            control.CollapseAll();
            // Collapsed, the 2025 KST grid shows four rows. The expanded count is kept to check
            // the grouping switch below.
            Assert.Equal(4, control.GetDisplayed().Count);
            control.ExpandAll();
            var expanded = control.GetDisplayed().Count;

            // Each grouping change rebuilds the grid. Back on Standard the shown count equals the
            // earlier expanded count, so the expanded nodes survive the rebuild.
            control.Grouping = Grouping.AdditionalByMainAccount;
            // The text starts with a space, as a suffix.
            Assert.Equal(" zusätzlich gruppiert nach Hauptkonto", form.Grouping.ToTextGrouping());
            control.Grouping = Grouping.Standard;
            Assert.Equal(expanded, control.GetDisplayed().Count);

            // Search returns true when a node matches Verwaltung.
            Assert.True(control.Search("Verwaltung"));
            control.VisibleColumns = new[] { "ColumnNumber", "ColumnName" };
            Assert.Equal(new[] { "ColumnNumber", "ColumnName" }, form.VisibleColumns);
            form.CompensationVisibility = CompensationVisibility.NotCleared;
            // With NotCleared the 2025 KST data has no groups left.
            Assert.Empty(form.GetData().GetMainGroups());
            form.Close();
        }

        [Fact]
        public void NamedUserViewKeepsItsColumns()
        {
            var form = Run("KST", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            // The view stores the three columns set just before it. The columns are then reset to
            // every toggable one, and the view is assigned after null, which brings the stored
            // three back.
            var view = new NumberNameDescriptionData("1", "Schmal", string.Empty);
            form.VisibleColumns = new[] { "ColumnNumber", "ColumnName", "ColumnDebit" };
            form.CreateUserView(view);
            form.VisibleColumns = Find<ControlExpenditure>(form, "_controlExpenditure").ToggableColumns;

            form.CurrentUserView = null;
            form.CurrentUserView = view;
            Assert.Equal(new[] { "ColumnNumber", "ColumnName", "ColumnDebit" }, form.VisibleColumns);
            form.Close();
        }

        [Fact]
        public void ExportWritesTheGroupsWithWorkingSumFormulas()
        {
            var form = Run("KST", new DateTime(2025, 1, 1), new DateTime(2025, 12, 31));
            // A fixed file name in the temp folder, written by the exporter and read back with
            // EPPlus.
            var file = Path.Combine(Path.GetTempPath(), "expenditure-test.xlsx");
            var parameter = new ReportParameterExpenditure { MandatoryClient = _db.Client, AccountType = Type("KST"), FilterLeft = new List<IAccount>(), FilterRight = new List<IAccount>(), Begin = new DateTime(2025, 1, 1), End = new DateTime(2025, 12, 31) };
            // Columns and visible columns are both taken from the form, and the visibility matches
            // the run.
            var exporter = new ExcelExporterExpenditure(form.DefaultAccountingUnit, parameter, form.GetData()) { Columns = form.VisibleColumns, VisibleColumns = form.VisibleColumns, CompensationVisibility = CompensationVisibility.ClearedInPeriod };
            // No node is passed as collapsed.
            exporter.SetCollapsed(new List<object>());
            exporter.WriteToExcel(file);

            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                var sheet = package.Workbook.Worksheets.Single();
                package.Workbook.Calculate();
                // Sum rows are the rows with Σ in column 2. The last one is the overall sum, where
                // columns 21 and 22 must both compute to 119.
                var sums = Enumerable.Range(1, sheet.Dimension.End.Row).Where(r => (sheet.Cells[r, 2].Value as string) == "Σ").ToList();
                Assert.Equal(119d, Convert.ToDouble(sheet.Cells[sums.Last(), 21].Value));
                Assert.Equal(119d, Convert.ToDouble(sheet.Cells[sums.Last(), 22].Value));
                // Seven rows above the second-to-last sum row, column 3 holds the group name
                // Verwaltung.
                Assert.Equal("Verwaltung", sheet.Cells[sums[sums.Count - 2] - 7, 3].Value);
            }
            form.Close();
        }

        [Fact]
        public void ClearingDateComesFromThePaymentOfTheOpenItemAndDecidesTheVisibility()
        {
            var data = Data("KST", new DateTime(2025, 1, 1), new DateTime(2025, 3, 31));
            var invoice = data.GetMainGroups().Single(g => g.Number == "100").GetGroupAccountings().Single();
            // The Q1 2025 invoice of group 100 is cleared on 10 Apr 2025, after the period. So
            // ClearedInPeriod hides it and ClearedOffPeriod shows it.
            Assert.Equal(new DateTime(2025, 4, 10), invoice.ClearingDate);
            Assert.False(invoice.IsInconclusive);

            data.CompensationVisibility = CompensationVisibility.ClearedInPeriod;
            Assert.Empty(data.GetMainGroups());
            data.CompensationVisibility = CompensationVisibility.ClearedOffPeriod;
            Assert.Single(data.GetMainGroups());

            var open = Data("SK", new DateTime(2026, 1, 1), new DateTime(2026, 1, 31));
            // The visibility is a set of flags. Both cleared flags together still hide the
            // uncleared January 2026 line, and NotCleared shows it with a null date.
            open.CompensationVisibility = CompensationVisibility.ClearedInPeriod | CompensationVisibility.ClearedOffPeriod;
            Assert.Empty(open.GetMainGroups());
            open.CompensationVisibility = CompensationVisibility.NotCleared;
            Assert.Null(open.GetMainGroups().Single().GetGroupAccountings().Single().ClearingDate);
        }

        [Fact]
        public void CancellationPairsDropOutTogetherUnlessShown()
        {
            // The 4900 bookings of February 2026 are left out. With ShowCancelation the group
            // comes back with 50 debit and 50 credit.
            var data = Data("SK", new DateTime(2026, 2, 1), new DateTime(2026, 2, 28));
            Assert.DoesNotContain(data.GetMainGroups(), g => g.Number == "4900");

            data.ShowCancelation = true;
            var canceled = data.GetMainGroups().Single(g => g.Number == "4900");
            Assert.Equal(50m, canceled.Debit);
            Assert.Equal(50m, canceled.Credit);
        }

        [Fact]
        public void GroupsSumTheirLinesAndTheOverallSumsTakeTheNetBalanceOfEachGroup()
        {
            var date = new DateTime(2024, 6, 1);
            // Group 100 gets debit 100 and credit 30. The second circle has no KST account and
            // forms another group with debit 10 and credit 40. The overall sums take each group's
            // net: 100 − 30 = 70 on the debit side and 40 − 10 = 30 on the credit side. The
            // subtotals are 0 and 40.
            var data = Data("KST", date, date,
                Circle(date, Row(100m, "4200 100", "70001"), Row(30m, "70001", "4200 100")),
                Circle(date, Row(10m, "4900", "70001"), Row(40m, "70001", "4900")));

            Assert.Equal(new[] { 100m, 10m }, data.GetMainGroups().Select(g => g.Debit).OrderByDescending(d => d));
            Assert.Equal(70m, data.GetOverallDebitSum());
            Assert.Equal(30m, data.GetOverallCreditSum());
            Assert.Equal(0m, data.GetOverallDebitSubtotal());
            Assert.Equal(40m, data.GetOverallCreditSubtotal());
        }

        [Fact]
        public void CompressedViewJoinsTheLinesOfACircleAcrossContraAccounts()
        {
            var date = new DateTime(2024, 6, 1);
            // Two rows of one circle on 4200, against 1200 and 70001, give two lines.
            // ShowCompressed joins them into one line of 150 with contra account DIV.
            var data = Data("SK", date, date, Circle(date, Row(100m, "4200", "1200"), Row(50m, "4200", "70001")));
            var group = data.GetMainGroups().Single(g => g.Number == "4200");
            Assert.Equal(2, group.GetGroupAccountings().Count);

            data.ShowCompressed = true;
            var line = data.GetMainGroups().Single(g => g.Number == "4200").GetGroupAccountings().Single();
            Assert.Equal(150m, line.Amount);
            Assert.Equal("DIV", line.ContraAccountNumber);
        }
    }
}
