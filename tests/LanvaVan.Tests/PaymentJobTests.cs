/*
 * Integration tests of the bank movement allocation window, the banking facade with its file and
 * FinTS exchanges, and instruction export, all run on a shared DatabaseFixture. PaymentJobTestBase
 * logs in as admin for each test and supplies the helpers. Answering runs an action while a
 * WinForms timer answers, in turn, the modal dialogs the action opens. Wait pumps messages until a
 * condition holds. StartBank runs a StandInBank on a free loopback port, with its account file in
 * a new temporary folder. Evaluate opens the allocation window from its menu and runs the
 * evaluation until grid rows appear. The three test classes share the "Database" collection, so
 * xUnit does not run them in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using Bank.Stub;
using C1.Win.C1FlexGrid;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.Payment.AllocateBankMovements;
using LanvaVan.Payment.Lib;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace LanvaVan.Tests
{
    /// <summary> What the tests of the payment jobs (parts 006 to 008) share: data, modal windows answered in turn, the stand-in bank and the allocation window. </summary>
    public abstract class PaymentJobTestBase
    {
        /// <summary>
        /// IBAN is the account that Bank and the StandInBank hold. STADTWERKE is a correspondent
        /// IBAN, also used as the IBAN of an account that a statement does not match.
        /// </summary>
        protected const string IBAN = "DE89370400440532013000";
        protected const string STADTWERKE = "DE02120300000000202051";
        protected readonly DatabaseFixture _db;
        protected readonly IPluginModelFacade _facade;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts logged in as admin, even
        /// after an earlier test switched to the clerk.
        /// </summary>
        protected PaymentJobTestBase(DatabaseFixture db)
        {
            _db = db;
            _facade = db.Get<IPluginModelFacade>();
            Assert.True(db.Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
        }

        /// <summary>
        /// The main account "1200", cast because Account returns a more general type.
        /// </summary>
        protected IMainAccount Bank => (IMainAccount)_db.Account("1200");

        /// <summary>
        /// Single requires exactly one FinTS banking account in the data.
        /// </summary>
        protected BankingAccountFinTs FinTs => _facade.GetAvailable<BankingAccount>().OfType<BankingAccountFinTs>().Single();

        /// <summary>
        /// The DTA exchange plugin. Tests replace its ShowFileDialog so that a file path is chosen
        /// without showing a dialog.
        /// </summary>
        protected PluginBankDataExchangeDta Dta => _db.Kernel.GetPlugins<PluginBankDataExchangeDta>().Single();

        protected Instruction Instruction(string uid) => _facade.GetAvailable<Instruction>().Single(i => i.Uid == uid);

        /// <summary>
        /// Sorted by Id, the order of storing, so Last() is the newest stored movement.
        /// </summary>
        protected List<BankMovement> Stored(IMainAccount account) => _facade.Select<BankMovement>(m => m.Account == account).OrderBy(m => m.Id).ToList();

        protected static string Data(string file) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file);

        protected static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Setting DialogResult on a modal form closes it and ends its ShowDialog.
        /// </summary>
        protected static Action<Form> Reply(DialogResult result) => form => form.DialogResult = result;

        /// <summary>
        /// Switches the current user to the clerk and proves the given right is missing. The user
        /// stays switched until the next TryLogin.
        /// </summary>
        protected void LoginClerkWithout(string right)
        {
            var auth = _db.Get<IPluginAuth>();
            // The clerk is created only when missing, so repeated calls on one database don't add
            // a second user with the same login.
            if (_facade.GetAvailable<User>().All(u => u.Login != "kasse"))
            {
                var clerk = new User("kasse") { UserCreation = auth.Current };
                _facade.Save(clerk);
                // The clerk gets a password hash and the single "report" authorization.
                _facade.Save(new UserData(clerk, User.CalculateHash("kasse", "Geheim-123"), "Karl", "Kasse"), new LanvaVan.MelnoFen.Lib.Authorization(clerk, "report"));
            }
            Assert.True(auth.TryLogin("kasse", "Geheim-123"));
            Assert.False(auth.Access(right));
        }

        /// <summary> Runs the action and answers the modal windows it opens in turn (the progress dialog aside) until every answer is given; returns their captions. </summary>
        protected static List<string> Answering(Action action, params Action<Form>[] answers)
        {
            // Captions are recorded in the order answered, which lets tests assert the exact
            // sequence of messages.
            var captions = new List<string>();
            var next = new Queue<Action<Form>>(answers);
            using (var timer = new Timer { Interval = 50 })
            {
                // The action runs on the UI thread. While it waits in ShowDialog, the modal loop
                // pumps messages, so this Tick fires inside the dialog.
                timer.Tick += (sender, e) =>
                {
                    // LastOrDefault takes the most recently opened modal form, so a dialog stacked
                    // on another is answered first. The progress dialog is skipped because it
                    // closes by itself.
                    var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !(f is DialogProgress));
                    // A form whose DialogResult is already set is closing. Skipping it keeps the
                    // next 50 ms tick from spending a second answer on it.
                    if (dialog != null && dialog.DialogResult == DialogResult.None && next.Count > 0)
                    {
                        captions.Add(dialog.Text);
                        next.Dequeue()(dialog);
                    }
                };
                timer.Start();
                action();
                // Lets actions that don't block still have their dialogs answered. If fewer
                // dialogs appear than there are answers, this returns after the timeout and the
                // test's assertion on the captions fails.
                Wait(() => next.Count == 0);
            }
            return captions;
        }

        protected static void Wait(Func<bool> done)
        {
            // Up to 1000 rounds of pumping and sleeping 10 ms, so at least about 10 seconds, then
            // it returns without error. The caller's next assertion reports the failure.
            for (var i = 0; i < 1000 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary> A stand-in bank on a free port, with the account in a folder of its own. </summary>
        protected static StandInBank StartBank(BankAccount account, out string folder)
        {
            // A new folder per call, named with a Guid, so banks of different tests don't share
            // account files.
            folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lanvavan-bank-" + Guid.NewGuid())).FullName;
            SaveBankAccount(folder, account);
            // Binding port 0 lets the system pick a free port. The listener is stopped right away
            // so that StandInBank can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Publishes the chosen port in the process environment variable LANVAVAN_BANK_PORT.
            // Callers must stop the bank and delete the folder, as the tests do in finally.
            Environment.SetEnvironmentVariable("LANVAVAN_BANK_PORT", port.ToString());
            var bank = new StandInBank(port, folder);
            bank.Start();
            return bank;
        }

        protected static void SaveBankAccount(string folder, BankAccount account)
        {
            // The file is named after the IBAN and File.Create overwrites it, so calling this
            // again replaces what the running bank holds.
            using (var stream = File.Create(Path.Combine(folder, account.Iban + ".xml")))
            {
                new XmlSerializer(typeof(BankAccount)).Serialize(stream, account);
            }
        }

        /// <summary>
        /// Looked up on every access by the menu texts; Single throws if either text is missing or
        /// repeated.
        /// </summary>
        protected ToolStripMenuItem MenuEntry => _db.Get<IPluginMdi>().MdiParent.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Zahlungsverkehr")
                                                    .DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Bankbewegungen verbuchen");

        /// <summary>
        /// The allocation windows currently shown for the menu path.
        /// </summary>
        protected List<FormAllocateBankMovements> Shown => _db.Get<IPluginMenu>().GetShownForms("/e_payment/bankmovement_allocation").Cast<FormAllocateBankMovements>().ToList();

        /// <summary> Opens the window from its menu entry and evaluates the movements of the banking account ("Auswerten") until its rows are shown. </summary>
        protected FormAllocateBankMovements Evaluate(BankingAccount account)
        {
            _db.Get<IPluginMdi>().MdiParent.Show();
            MenuEntry.PerformClick();
            // Single fails if an allocation window is left over, which is why the test classes
            // close them in Dispose.
            var form = Shown.Single();
            // The client and banking account must be set before execution, because the evaluation
            // reads the movements of that account.
            form.MandatoryClient = account.Account.MandatoryClient;
            form.BankingAccount = account;
            Find<Button>(form, "_buttonExecute").PerformClick();
            // The evaluation fills the grid asynchronously. If no rows appear before Wait gives
            // up, the form returns with an empty grid.
            Wait(() => Rows(form).Any());
            return form;
        }

        protected static C1FlexGrid Grid(Control form) => Find<ControlBankMovementAllocations>(form, "_controlAllocations").Controls.OfType<C1FlexGrid>().Single();

        protected static List<BankMovementAllocation> Rows(Control form)
        {
            var grid = Grid(form);
            // Skips the fixed header rows and reads the allocation stored in each data row's
            // UserData. With 3 rows of which 1 is fixed, rows 1 and 2 are read.
            return Enumerable.Range(grid.Rows.Fixed, grid.Rows.Count - grid.Rows.Fixed).Select(r => (BankMovementAllocation)grid.Rows[r].UserData).ToList();
        }

        protected void CloseAllocationWindows() => Shown.ForEach(f => f.Close());
    }

    /// <summary> Part 006 from its menu entry: the entry and its right, evaluating the movements and a new open item from the purpose. </summary>
    [Collection("Database")]
    public class AllocationTests : PaymentJobTestBase, IClassFixture<DatabaseFixture>, IDisposable
    {
        public AllocationTests(DatabaseFixture db) : base(db)
        {
        }

        /// <summary>
        /// Closes allocation windows after each test so that Shown finds none at the start of the
        /// next test.
        /// </summary>
        public void Dispose() => CloseAllocationWindows();

        [Fact]
        public void MenuEntryOpensTheWindowOnceAndFollowsTheBookRight()
        {
            _db.Get<IPluginMdi>().MdiParent.Show();
            Assert.True(MenuEntry.Enabled);

            MenuEntry.PerformClick();
            // Clicking twice still leaves a single window.
            MenuEntry.PerformClick();

            var form = Assert.Single(Shown);
            Assert.True(form.AllowBook);
            // The accounts offered are sorted first because the test does not rely on their order.
            Assert.Equal(new[] { "1200", "1210" }, form.GetBankAccounts().Select(a => a.Number).OrderBy(n => n));

            // As the clerk without the booking right, both the menu entry and the open window's
            // AllowBook turn off without reopening anything.
            LoginClerkWithout("payment/bankmovement_allocation/book");
            Assert.False(MenuEntry.Enabled);
            Assert.False(form.AllowBook);

            // Logging the admin back in turns both on again.
            Assert.True(_db.Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
            Assert.True(MenuEntry.Enabled && form.AllowBook);

            form.Close();
            Assert.Empty(Shown);
        }

        [Fact]
        public void EvaluatingSuggestsTheBestRatedOpenItemOrTheDefaultContra()
        {
            // Only the unbooked movements of the FinTS account become rows, in stored order.
            var rows = Rows(Evaluate(FinTs));

            // The booked movement of April 2025 is left out.
            Assert.Equal(new[] { 60m, -45.5m }, rows.Select(a => a.BankMovement.Amount));
            // Number of the open item in the purpose, its balance paid near its due date.
            Assert.Equal(("10001", "MB-2026-01", .56m), (rows[0].MainAccount.Number, rows[0].OpenItem.Number, rows[0].Rating));
            // Nothing fits: the payment account of the settings, rated 0.
            Assert.Equal(("79999", null, 0m), (rows[1].MainAccount.Number, rows[1].OpenItem, rows[1].Rating));
        }

        [Fact]
        public void NewOpenItemIsMadeFromThePurpose()
        {
            var form = Evaluate(FinTs);
            var grid = Grid(form);
            // Selects the second data row, the one with no matching open item.
            grid.Row = grid.Rows.Fixed + 1;
            var entry = Find<ControlBankMovementAllocations>(form, "_controlAllocations").ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Neuer Offener Posten");
            // The entry is enabled for the selected row.
            Assert.True(entry.Enabled);
            string purpose = null;

            // The answer reads the purpose lines shown in the input dialog, joins them with
            // spaces, fills number and name, and confirms.
            var captions = Answering(entry.PerformClick, dialog =>
            {
                var input = (FormNewOpenItemForBankMovement)dialog;
                purpose = string.Join(" ", input.Purpose);
                input.OpenItemNumber = "BB-7";
                input.OpenItemName = "Bueromaterial Februar";
                input.DialogResult = DialogResult.OK;
            });

            Assert.Equal(new[] { "Neuen Offenen Posten anlegen" }, captions);
            Assert.Equal("Rechnung BB-7 Bueromaterial Februar", purpose);
            // The row that had no open item now holds the new one, under the same main account,
            // with rating 1.
            var allocation = Rows(form)[1];
            Assert.Equal(("79999", "BB-7", "Bueromaterial Februar", 1m), (allocation.MainAccount.Number, allocation.OpenItem.Number, allocation.OpenItem.Name, allocation.Rating));
            Assert.Same(allocation.MainAccount, allocation.OpenItem.MainAccount);
        }
    }

    /// <summary> Part 006 booking ("Buchen"): the ledger balance check, the circles, the links and the lost instruction. </summary>
    [Collection("Database")]
    public class AllocationBookingTests : PaymentJobTestBase, IClassFixture<DatabaseFixture>, IDisposable
    {
        public AllocationBookingTests(DatabaseFixture db) : base(db)
        {
        }

        public void Dispose() => CloseAllocationWindows();

        /// <summary>
        /// Books a one-row circle straight through the transaction facade. This changes the ledger
        /// balance of the named accounts outside the allocation window.
        /// </summary>
        private void BookOnTheBank(decimal amount, string debit, string credit)
        {
            var circle = new AccountingCircle(_facade.Default<IAccountingUnit>(), null, _facade.Default<IDocumentType>(), _db.Get<IPluginAuth>().Current);
            circle.Add(new AccountingCircleData(new DateTime(2026, 1, 2), new DateTime(2026, 1, 2), "T-1", "Test", string.Empty, circle.UserCreation));
            var row = new AccountingCircleRow(circle, amount, circle.AccountingUnit, amount);
            circle.Add(row);
            row.Add(AccountingSide.Debit, _db.Account(debit));
            row.Add(AccountingSide.Credit, _db.Account(credit));
            // Booking takes a list of circles; here it holds just one.
            _db.Get<IPluginTransactionDataFacade>().Book(new List<AccountingCircle> { circle });
        }

        [Fact]
        public void BookingNeedsTheLedgerBalanceOfTheFirstMovementAndBooksTheAllocations()
        {
            // The bank reports the December transfer of instruction C0FFEE07.
            var december = new BankMovement(Bank, "37040044", "0532013000", "BYLADEM1001", STADTWERKE, "Stadtwerke", "9412", "SEPA-UEBERWEISUNG", -40m, "EUR",
                                            new DateTime(2026, 12, 3), new DateTime(2026, 12, 3), "C0FFEE07", string.Empty, string.Empty, "RE-2026-001 Abschlag Dezember C0FFEE07")
            {
                Balance = 2474.5m
            };
            // Stored as a new, unbooked movement. Its balance 2474.5 follows from the stored
            // 2514.5 less 40.
            _facade.Save(december);
            // The ledger balance of 1200 (2500.00) no longer meets the 2500.00 before the first movement.
            BookOnTheBank(10m, "1200", "9000");
            var form = Evaluate(FinTs);
            var rows = Rows(form);
            // The saved movement becomes the third row and is rated 1 against its instruction
            // through the end-to-end id.
            Assert.Equal((1m, "C0FFEE07"), (rows[2].Rating, rows[2].Instruction.Uid));
            var control = Find<ControlBankMovementAllocations>(form, "_controlAllocations");
            // All rows are checked for booking, and the last grid row is selected.
            rows.ForEach(a => control.SetChecked(a, true));
            Grid(form).Row = Grid(form).Rows.Count - 1;
            var book = Find<Button>(form, "_buttonBook");
            Assert.True(book.Enabled);

            // The first answer confirms the booking; the second closes the balance message that
            // refuses it.
            var refused = Answering(book.PerformClick, Reply(DialogResult.OK), Reply(DialogResult.OK));

            Assert.Equal(new[] { "Buchen und verlorene Zahlungsanweisungen löschen", "Saldo des Bankkontos" }, refused);
            // Nothing is booked when the balance check fails.
            Assert.False(december.Booked);

            // The reverse booking restores the ledger balance, so the same click now books.
            BookOnTheBank(10m, "9000", "1200");
            var booked = Answering(book.PerformClick, Reply(DialogResult.OK), Reply(DialogResult.OK));

            Assert.Equal(new[] { "Buchen und verlorene Zahlungsanweisungen löschen", "Alle Bankbewegungen verbucht" }, booked);
            Assert.True(rows.All(a => a.BankMovement.Booked));
            // Booking links the instruction to the movement that carried its end-to-end id.
            Assert.Same(december, Instruction("C0FFEE07").BankMovement);
            // The instruction of February never came from the bank: it was lost and is deleted.
            Assert.DoesNotContain(_facade.GetAvailable<Instruction>(), i => i.Uid == "9F8E7D6C");
            // The movement's CircleId leads to the circle booked for it.
            var circle = _db.Get<IPluginTransactionDataFacade>().GetAccountingCircles(new QueryByDateFieldParameter(_db.Client)).Single(c => c.Id == december.CircleId);
            Assert.Equal(new[] { "1200" }, circle.GetAccountingRowAccounts(AccountingSide.Credit).Select(r => r.Account.Number));
            Assert.Equal(new[] { "70001", "RE-2026-001" }, circle.GetAccountingRowAccounts(AccountingSide.Debit).Select(r => r.Account.Number));
            var query = new QueryByDateParameter(_db.Client);
            query.Add(new AccountFilter(Bank));
            // After booking, the ledger balance of 1200 equals the last movement's balance: 2514.5
            // − 40 = 2474.5.
            Assert.Equal(2474.5m, _db.Get<IPluginTransactionDataFacade>().GetSimpleBalances(query).Single().Amount);
        }
    }

    /// <summary> Part 007, the banking facade, with the exchanges: movements from a statement file or the stand-in bank, and exporting instructions. </summary>
    [Collection("Database")]
    public class BankingFacadeTests : PaymentJobTestBase, IClassFixture<DatabaseFixture>
    {
        public BankingFacadeTests(DatabaseFixture db) : base(db)
        {
        }

        /// <summary>
        /// ToList runs the update at once, so its message dialog opens inside Answering's action
        /// rather than later when the result is enumerated.
        /// </summary>
        private IEnumerable<BankMovement> Update(BankingAccount account) => _db.Get<IPluginBankingFacade>().UpdateMovements(account).ToList();

        /// <summary>
        /// Matches on the local name only, so the same lookup works in any pain namespace.
        /// </summary>
        private static string[] Values(XDocument document, string name) => document.Descendants().Where(e => e.Name.LocalName == name).Select(e => e.Value).ToArray();

        [Fact]
        public void StatementFileBringsItsNewMovementsOnce()
        {
            var ing = _facade.GetAvailable<BankingAccount>().OfType<BankingAccountDta>().Single();
            // The file dialog is replaced so that the update reads this statement without asking.
            Dta.ShowFileDialog = dialog => Data("statement-1210.camt053.xml");
            IEnumerable<BankMovement> first = null, second = null;

            // Each update ends with one information message, and both are answered OK.
            var captions = Answering(() =>
            {
                first = Update(ing);
                second = Update(ing);
            }, Reply(DialogResult.OK), Reply(DialogResult.OK));

            Assert.Equal(new[] { 1500m, -95m, 60m }, first.Select(m => m.Amount));
            // The second read finds all three movements already stored, so none is new.
            Assert.Empty(second);
            Assert.Equal(new[] { "Bankbewegungen aktualisiert", "Bankbewegungen aktualisiert" }, captions);
            Assert.Equal(1465m, Stored(ing.Account).Last().Balance);

            // MT940 is read as well; the camt.053 statement of another account is refused.
            Dta.ShowFileDialog = dialog => Data("statement.mt940");
            // GetMovements returns the MT940 movements without storing them.
            Assert.Equal(3, Dta.GetMovements(ing).Count());
            Dta.ShowFileDialog = dialog => Data("statement.camt053.xml");
            // The camt statement belongs to IBAN, not to this account, so it is refused with a
            // message and no movements.
            Assert.Equal(new[] { "Zahlungsverkehr mit Dateien" }, Answering(() => Assert.Empty(Dta.GetMovements(ing)), Reply(DialogResult.OK)));
        }

        [Fact]
        public void BankFetchRefusesABreakOrClosesItByAnAdjustingMovement()
        {
            var today = DateTime.Today;
            // The bank starts at 2400 and holds two movements, 20 and 5 days old.
            var held = new BankAccount { Iban = IBAN, Bic = "COBADEFFXXX", BankCode = "37040044", Number = "0532013000", Owner = "Musterverein e.V.", OpeningBalance = 2400m };
            held.Movements.Add(new BankAccountMovement { EntryDate = today.AddDays(-20), ValueDate = today.AddDays(-20), Amount = -30m, Name = "Stadtwerke", Iban = STADTWERKE, Bic = "BYLADEM1001", Purpose = "Abschlag" });
            held.Movements.Add(new BankAccountMovement { EntryDate = today.AddDays(-5), ValueDate = today.AddDays(-5), Amount = 60m, Name = "Meier, Hans", Purpose = "Mitgliedsbeitrag" });
            var bank = StartBank(held, out var folder);
            try
            {
                const string MISMATCH = "Bankbewegungen passen nicht";
                // The stored 2514.50 of February do not lead to the bank's 2400.00. Without the right to adjust
                // the break is only reported, and a Yes to the message changes nothing.
                LoginClerkWithout("payment/adjust_balance_banking_account");
                // The clerk gets the message twice, and even a Yes stores nothing; the stored
                // count stays at 3.
                Assert.Equal(new[] { MISMATCH, MISMATCH }, Answering(() => Assert.Empty(Update(FinTs)), Reply(DialogResult.Yes), Reply(DialogResult.No)));
                Assert.Equal(3, Stored(Bank).Count);

                // The last movement was fetched more than 90 days ago: the administrator is offered an adjusting movement.
                Assert.True(_db.Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
                // Answering No to the offer leaves the stored movements unchanged.
                Answering(() => Assert.Empty(Update(FinTs)), Reply(DialogResult.No), Reply(DialogResult.No));
                Assert.Equal(3, Stored(Bank).Count);
                BankMovement adjusting = null;
                // Yes stores one adjusting movement that closes the break: 2400 − 2514.5 = −114.5.
                // It is dated on the bank's first movement and ends at the bank's opening balance
                // of 2400.
                Answering(() => adjusting = Update(FinTs).Single(), Reply(DialogResult.Yes), Reply(DialogResult.No));
                Assert.Equal((-114.5m, 2400m, today.AddDays(-20)), (adjusting.Amount, adjusting.Balance, adjusting.EntryDate));
                Assert.StartsWith("Ausgleich des Saldos nach", adjusting.Purpose);

                // Now the bank's movements continue the stored ones; fetched again, none is new.
                var captions = Answering(() =>
                {
                    // After the adjustment, the bank's two movements continue the stored balance
                    // and are taken; a second fetch finds nothing new.
                    Assert.Equal(new[] { -30m, 60m }, Update(FinTs).Select(m => m.Amount));
                    Assert.Empty(Update(FinTs));
                }, Reply(DialogResult.OK), Reply(DialogResult.OK));
                Assert.Equal(new[] { "Bankbewegungen aktualisiert", "Bankbewegungen aktualisiert" }, captions);

                // A break right after a fetch is only reported.
                held.OpeningBalance = 2500m;
                held.Movements.Add(new BankAccountMovement { EntryDate = today.AddDays(-1), ValueDate = today.AddDays(-1), Amount = 10m, Name = "Meier, Hans", Purpose = "Spende" });
                SaveBankAccount(folder, held);
                Assert.Equal(new[] { MISMATCH, MISMATCH }, Answering(() => Assert.Empty(Update(FinTs)), Reply(DialogResult.Yes), Reply(DialogResult.No)));
                // The count stays at 6: the 3 first stored, the adjusting movement, and the bank's
                // 2.
                Assert.Equal(6, Stored(Bank).Count);
            }
            finally
            {
                bank.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void OnlyTheLast30DaysAreComparedAndEachStoredMovementMatchesOnce()
        {
            var start = new DateTime(2026, 3, 1);
            // Builds a movement the given number of days after start, with the amount in its
            // purpose.
            BankMovement Movement(int day, decimal amount) =>
                new BankMovement(Bank, "37040044", "0532013000", string.Empty, string.Empty, "Meier, Hans", string.Empty, string.Empty, amount, "EUR", start.AddDays(day), start.AddDays(day),
                                 string.Empty, string.Empty, string.Empty, "Beitrag " + amount);
            var stored = new List<BankMovement> { Movement(0, 10m), Movement(40, 20m) };

            // The first is older than 30 days before the last stored one and not compared (nor taken); the second twice is one new.
            var fresh = stored.GetNewBankMovements(new List<BankMovement> { Movement(0, 10m), Movement(40, 20m), Movement(40, 20m), Movement(45, 30m) });

            Assert.Equal(new[] { 20m, 30m }, fresh.Select(m => m.Amount));
        }

        [Fact]
        public void ExportSendsTransfersToTheBankWritesTheFilesAndRefusesConflicts()
        {
            var held = new BankAccount { Iban = IBAN, Bic = "COBADEFFXXX", BankCode = "37040044", Number = "0532013000", Owner = "Musterverein e.V.", OpeningBalance = 2619m };
            var bank = StartBank(held, out var folder);
            try
            {
                // Files are written into the bank's folder under the proposed name, so the finally
                // block removes them.
                Dta.ShowFileDialog = dialog => Path.Combine(folder, dialog.FileName);
                var instructions = new[] { "E1E2E3E4", "F1F2F3F4", "A5A5A5A5" }.Select(Instruction).ToList();

                // Export returns a result for each instruction.
                var result = _db.Get<IPluginBankingFacade>().Export(instructions);

                Assert.All(instructions, i => Assert.Equal(ExportState.Success, result[i].State));
                // The transfer from 1200 went to the bank by FinTS and is booked there.
                Assert.Equal("FinTS " + IBAN, result[instructions[0]].Group);
                // The bank rewrote its account file with the received transfer, so reading the
                // file back shows the booked −50.
                using (var stream = File.OpenRead(Path.Combine(folder, IBAN + ".xml")))
                {
                    Assert.Contains(((BankAccount)new XmlSerializer(typeof(BankAccount)).Deserialize(stream)).Movements, m => m.EndToEndId == "E1E2E3E4" && m.Amount == -50m);
                }
                // The transfer and the direct debit from 1210 are written as a pain.001 and a pain.008 file.
                var transfer = XDocument.Load(Path.Combine(folder, result[instructions[1]].Group));
                var debit = XDocument.Load(Path.Combine(folder, result[instructions[2]].Group));
                Assert.Equal(("urn:iso:std:iso:20022:tech:xsd:pain.001.001.03", "F1F2F3F4"), (transfer.Root.Name.NamespaceName, Values(transfer, "EndToEndId").Single()));
                Assert.Equal(("urn:iso:std:iso:20022:tech:xsd:pain.008.001.02", "A5A5A5A5", "100"), (debit.Root.Name.NamespaceName, Values(debit, "EndToEndId").Single(), Values(debit, "MndtId").Single()));
                // Two DTA transfer protocols point to files that exist on disk.
                Assert.Equal(2, _facade.Select<TransferProtocol>().Count(p => p.BankingType == BankingType.Dta && File.Exists(p.FileInformation)));
                // Each is transmitted and booked against a new open item of the payment account.
                Assert.All(instructions, i => Assert.True(i.Transmitted && i.Booked && i.Booking.Contra.MainAccount.Number == "79999"));

                // Sent again, they are refused.
                var again = _db.Get<IPluginBankingFacade>().Export(instructions.Take(2).ToList());
                Assert.All(instructions.Take(2), i => Assert.Equal((ExportState.Failed, true), (again[i].State, again[i].Error.StartsWith("Konflikt"))));
            }
            finally
            {
                bank.Stop();
                Directory.Delete(folder, true);
            }
        }
    }
}
