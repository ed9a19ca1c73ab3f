/*
 * Drives a bank movement allocation form: it fills the form with clients and banking accounts,
 * runs an allocation report for the chosen account, and books the allocations the user selects.
 * Prepare stores the form in _form and subscribes the three Demand handlers, and UnPrepare
 * reverses both; every handler and helper reads the account through _form, so they only work while
 * a form is open. UpdateForm builds a ReportBankMovementAllocation from the ledger balance, the
 * account's movements and two callbacks (open item balances, suggestions), and starts it only when
 * CanExecute passes. Form_DemandBook finds lost instructions, asks the user, checks the ledger
 * balance against the movements, then BookAllocationsSave validates and writes everything in one
 * repeated transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using LanvaVan.Base.Lib;
using LanvaVan.Payment.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.AllocateBankMovements
{
    /// <summary>
    /// The authorization path "payment/bankmovement_allocation/book" is repeated in
    /// AfterAllowBookChanged and Prepare, so a change here must be made there too.
    /// </summary>
    [MenuItem(typeof(Properties.Resources), "Caption", "", "/e_payment/bankmovement_allocation")]
    [MenuItemForm(typeof(FormAllocateBankMovements), "/e_payment/bankmovement_allocation", 1u, false)]

    [AuthorizationItem(typeof(Properties.Resources), "AccessCaption", "", "payment/bankmovement_allocation")]
    [AuthorizationItem(typeof(Properties.Resources), "AccessBookCaption", "AccessBookDescription", "payment/bankmovement_allocation/book")]
    [MenuItemAuthorization("/e_payment/bankmovement_allocation", "payment/bankmovement_allocation/book")]
    public sealed class PluginAllocateBankMovements : Plugin
    {
        /// <summary>
        /// The handlers below call these services without null checks.
        /// </summary>
        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginBankingFacade PluginBankingFacade { get; set; }

        [Requirement]
        public IPluginHelpFile PluginHelpFile { get; set; }

        [Requirement]
        public IPluginMdi PluginMdi { get; set; }

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        [Requirement]
        public IPluginReportException PluginReportException { get; set; }

        [Requirement]
        public IPluginSuggestBankMovementAllocation PluginSuggestBankMovementAllocation { get; set; }

        [Requirement]
        public IPluginTransactionDataFacade PluginTransactionDataFacade { get; set; }

        [Requirement]
        public IPluginTransactionRepeater PluginTransactionRepeater { get; set; }

        [Requirement]
        public IPluginPackageExecution PluginPackageExecution { get; set; }

        /// <summary>
        /// Form currently open, or null after UnPrepare; Report_Finished compares a report's form
        /// with it to ignore reports started for an earlier form.
        /// </summary>
        private FormAllocateBankMovements _form = null;

        /// <summary>
        /// Books the selected allocations; needs at least one selected allocation, since First()
        /// and the Max in GetMaxBookedDate both throw on an empty sequence.
        /// </summary>
        private void Form_DemandBook(object sender, EventArgs e)
        {
            // Instructions already allocated to unbooked movements
            //
            var allocations = _form.SelectedAllocations.ToList();
            var mandatoryClient = _form.BankingAccount.Account.MandatoryClient;
            // Instructions already tied to unbooked movements are not lost, so they are removed
            // from the open set below.
            var allocated = PluginSuggestBankMovementAllocation.GetInstructionsAllocatedToBankMovement(mandatoryClient, GetMovements().Where(m => !m.Booked).ToArray()).ToList();

            // Remaining open transmitted instructions that have both execution date and date
            // earlier than the latest booked or selected entry date
            //
            var allocationDates = allocations.Select(a => a.BankMovement.EntryDate);
            // Latest entry date among the selected allocations and all booked movements, e.g.
            // selections up to 3 March and bookings up to 5 March give 5 March.
            var maxDate = GetMaxBookedDate(allocationDates);

            // An open instruction counts as lost only if both dates fall strictly before maxDate:
            // with maxDate 5 March, an instruction dated and executed 4 March is lost, one dated 5
            // March is kept.
            var lostInstructions = GetOpenTransmittedInstructions().Except(allocated).ToList()
                 .Where(i => i.Order.ExecutionDate < maxDate && i.Date < maxDate).ToList();

            // Ask user what to do
            //
            if (!AskForBookAndDeleteLost(allocations, lostInstructions, maxDate))
            {
                return;
            }

            // Warn if book value is wrong
            //
            var preBalanceExpected = allocations.First().BankMovement.PreBalance;
            // Expected pre-balance comes from the first selected movement, the current one from
            // the ledger, e.g. ledger 1000 against expected 900 reports a difference of 100.
            var preBalanceCurrent = GetCurrentAmount();
            var journalDifference = preBalanceCurrent - preBalanceExpected;

            // A mismatch is still accepted when the ledger balance plus the trailing unbooked
            // movements lands on a balance the bank reported.
            if (preBalanceCurrent != preBalanceExpected && !IsPossibleBalanceContinuity(preBalanceCurrent))
            {
                MessageBox.Show(
                    string.Format(Properties.Resources.MessageUnexpectedSubtotalText, preBalanceCurrent, preBalanceExpected, journalDifference),
                    Properties.Resources.MessageUnexpectedSubtotalCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                return;
            }

            // Book allocations
            //
            BookAllocationsSave(mandatoryClient, allocations, lostInstructions.ToArray());
            UpdateForm();
        }

        /// <summary>
        /// Takes the unbooked movements after the last booked one, adds their amounts to the given
        /// balance and checks whether any of them shows that balance. Example: ledger 1000,
        /// trailing amounts +50 and -20 give 1030, true if one has Balance 1030. With no trailing
        /// unbooked movements the result is false.
        /// </summary>
        private bool IsPossibleBalanceContinuity(decimal preBalanceExpected)
        {
            // Reverse, TakeWhile, Reverse keeps only the run after the last booked movement, in Id
            // order from GetMovements.
            var movements = GetMovements().AsEnumerable().Reverse().TakeWhile(m => !m.Booked).Reverse().ToArray();
            var finalBalance = movements.Sum(bm => bm.Amount) + preBalanceExpected;
            return movements.Any(bm => bm.Balance == finalBalance);
        }

        private void Form_DemandOpenMovements(object sender, EventArgs e)
        {
            UpdateForm();
        }

        private void Form_DemandUpdate(object sender, EventArgs e)
        {
            var bankingAccount = _form.BankingAccount;

            // The report is rebuilt only when fetching movements returned something new.
            if (PluginBankingFacade.UpdateMovements(bankingAccount).Any())
            {
                UpdateForm();
            }
        }

        /// <summary>
        /// Unsubscribes first so each report is handled once, then does nothing if the form was
        /// replaced or is closing.
        /// </summary>
        private void Report_Finished(object sender, EventArgs e)
        {
            var report = (ReportBankMovementAllocation)sender;
            report.Finished -= Report_Finished;

            if (report.Form != _form)
            {
                return;
            }

            // Check error and adjust form when report is finished but form is still displayed
            //
            if (!_form.IsHandleCreated || _form.IsDisposed || _form.Disposing)
            {
                return;
            }

            if (report.Error != null)
            {
                PluginReportException.AskThenReport(report.Error);

                return;
            }

            // A finished report with no allocations means nothing was left to book.
            if (!report.Allocations.Any())
            {
                ShowMessageAllBooked();
            }
        }

        /// <summary>
        /// Pushes authorization changes to the open form; a closed form picks up the current right
        /// in Prepare.
        /// </summary>
        [AfterAuthorizationChanged("payment/bankmovement_allocation/book")]
        public void AfterAllowBookChanged(bool allowBook)
        {
            if (_form != null)
            {
                _form.AllowBook = allowBook;
            }
        }

        [MenuItemFormBeforeShow]
        public void Prepare(FormAllocateBankMovements form)
        {
            // _form is set before any handler is attached, since all of them read it.
            PluginHelpFile.ApplyHelp(form, "414.html");
            _form = form;

            // Add mandatory clients
            //
            form.AddRange(PluginModelFacade.GetAvailable<IMandatoryClient>());

            // Add available banking accounts
            //
            PluginModelFacade.Load<BankingAccount>();
            // Banking accounts must be loaded before GetAvailable; accounts whose account is
            // locked and that use persistent booking are left out.
            form.AddRange(PluginModelFacade.GetAvailable<BankingAccount>().WhereNot(ba => ba.Account.IsLocked && ba.PersistentBooking));

            // Add event handler
            //
            form.DemandOpenMovements += Form_DemandOpenMovements;
            form.DemandBook += Form_DemandBook;
            form.DemandUpdate += Form_DemandUpdate;

            // Initial booking right; later changes arrive through AfterAllowBookChanged.
            form.AllowBook = PluginAuth.Access("payment/bankmovement_allocation/book");
        }

        [MenuItemFormAfterClose]
        public void UnPrepare(FormAllocateBankMovements form)
        {
            // Detaches the handlers attached in Prepare; clearing _form makes a still running
            // report's Finished handler return early because its form no longer matches.
            form.DemandOpenMovements -= Form_DemandOpenMovements;
            form.DemandBook -= Form_DemandBook;
            form.DemandUpdate -= Form_DemandUpdate;

            _form = null;
        }

        /// <summary>
        /// Builds one confirmation text for booking and, if any, deleting lost instructions;
        /// returns true only for OK, and Cancel is the default button.
        /// </summary>
        private bool AskForBookAndDeleteLost(List<BankMovementAllocation> allocations, List<Instruction> lostInstructions, DateTime deadline)
        {
            // Create question: Book ...
            //
            var question =
                allocations.AreMultiple() ? string.Format(Properties.Resources.QuestionBookTextMultiple, allocations.Count) : Properties.Resources.QuestionBookTextSingle;
            var caption = Properties.Resources.QuestionBookCaption;

            // Create question: Book and delete lost ...
            //
            if (lostInstructions.Any())
            {
                question += Environment.NewLine;
                question += Environment.NewLine;

                // The deadline shown is maxDate, the bound the lost instructions were filtered by.
                question +=
                    lostInstructions.AreMultiple() ? string.Format(Properties.Resources.QuestionDeleteLostTextMultiple, lostInstructions.Count, deadline.ToShortDateString()) : string.Format(
                        Properties.Resources.QuestionDeleteLostTextSingle, deadline.ToShortDateString());

                question += Environment.NewLine;
                question += Environment.NewLine;

                // List selected lost instructions
                //
                foreach (var instruction in lostInstructions.Take(10))
                {
                    question += string.Format(
                        Properties.Resources.QuestionBookTextInstruction, instruction.Date, instruction.TargetOwner, instruction.PayingAmount, instruction.TargetIban,
                        instruction.TargetBic, instruction.Uid);
                    question += Environment.NewLine;
                    question += Environment.NewLine;
                }

                // Only the first ten lost instructions are listed; "..." marks that more exist.
                if (lostInstructions.Skip(10).Any())
                {
                    question += Environment.NewLine + "...";
                }

                caption = Properties.Resources.QuestionBookAndDeleteLostCaption;
            }

            return MessageBoxScrollable.Show(_form, question, caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.OK;
        }

        private void BookAllocationsSave(IMandatoryClient mandatoryClient, IEnumerable<BankMovementAllocation> allocations, Instruction[] instructionsToDelete)
        {
            var settings = PluginModelFacade.GetAvailable<PaymentSetting>().Where(s => s.MandatoryClient == mandatoryClient);
            // The payment setting comes from the settings of the same mandatory client.
            var setting = settings.Recent();

            var circleBuilder = new BankMovementAccountingCircleBuilder(PluginModelFacade.Default<IAccountingUnit>(), PluginModelFacade.Default<IDocumentType>(), PluginAuth.Current);

            // Each entry pairs an allocation (its bank movement and optional instruction) with the
            // accounting circle built for it.
            var dictionary = circleBuilder.CreateCircles(allocations, setting);

            // Booking into locked periods is allowed only with the "accounting/book_locked" right.
            var validator = new AccountingCircleBookingValidator(true, PluginAuth.Access("accounting/book_locked"));

            var validatorResult = validator.Validate(dictionary.Values.ToList());

            // On any validation error nothing is written; the message lists the reasons.
            if (validatorResult.IsAnyError)
            {
                MessageBox.Show(
                    AccountingCircleBookingValidatorMessageBuilder.NotAllowToBookToString(validatorResult, Properties.Resources.MessageTextNotPossibleToBookBankMovements),
                     Properties.Resources.QuestionBookCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            var repeater = PluginTransactionRepeater.Clone(Properties.Resources.ActionNameBookBankMovements);

            // The whole booking lambda is repeated at most twice if the transaction fails.
            repeater.MaxAttempts = 2;
            repeater.UnlimitedTime = true;
            // One step per circle booked, one per link saved, one per instruction execution, one
            // per deletion; e.g. 5 circles, 3 with an instruction and 2 lost instructions give
            // 2*5+3+2 = 15.
            repeater.ProgressMax = 2 * dictionary.Count + dictionary.Count(p => p.Key.Instruction != null) + instructionsToDelete.Length;

            repeater.StartWithProgressDialog(
                () =>
                {
                    // Book
                    //
                    PluginPackageExecution.ExecuteInPackages(
                        dictionary.Values.ToList(),
                        100,
                        p => PluginTransactionDataFacade.Book(p.OfType<AccountingCircle>().ToList()),
                        repeater,
                        Properties.Resources.ProgressBook);

                    // Links are built after the booking step and read each circle's Id at that
                    // point, so this order has to stay.
                    var bookings = dictionary.Select(p => new BankMovementBooking(p.Key.BankMovement, p.Value.Id)).ToList();

                    PluginPackageExecution.ExecuteInPackages(
                        bookings,
                        1000,
                        p => PluginModelFacade.Save(p.OfType<BankMovementBooking>().ToArray()),
                        repeater,
                        "{0} Verknüpfungen");

                    // Execution records are written only for allocations that matched an
                    // instruction.
                    var executions = dictionary.Select(p => p.Key).Where(a => a.Instruction != null).Select(a => new InstructionExecution(a.BankMovement, a.Instruction)).ToList();

                    PluginPackageExecution.ExecuteInPackages(
                        executions,
                        1000,
                        l => PluginModelFacade.Save(l.OfType<InstructionExecution>().ToArray()),
                        repeater,
                        "{0} Erkannte Ausführungen");

                    // Delete
                    //
                    PluginPackageExecution.ExecuteInPackages(
                        instructionsToDelete,
                        1000,
                        l => PluginModelFacade.Delete(l.OfType<Instruction>().ToArray()),
                        repeater,
                        Properties.Resources.ProgressDeleteLost);
                });
        }

        /// <summary>
        /// Returns false with an empty status when no banking account is chosen, otherwise with a
        /// message naming the missing account or clearing account.
        /// </summary>
        private static bool CanExecute(ReportBankMovementAllocation report, out string status)
        {
            status = string.Empty;

            if (report.BankingAccount == null)
            {
                return false;
            }

            if (report.AccountForBankAccount == null)
            {
                status = "Verbuchen der Bankbewegungen nicht möglich - stellen Sie zuvor ein Konto für die ausgewählte Bankverbindung ein.";
                return false;
            }

            if (report.DefaultContra == null)
            {
                status = string.Format("Verbuchen der Bankbewegungen nicht möglich - stellen Sie zuvor das Aufklärungskonto für den Mandanten {0} ein.", report.Client);
                return false;
            }

            return true;
        }

        private IEnumerable<BankMovement> GetBookedMovements()
        {
            return GetMovements().Where(movement => movement.Booked);
        }

        private decimal GetCurrentAmount()
        {
            return GetCurrentBalance().GetIfNotNull(b => b.Amount);
        }

        /// <summary>
        ///     Gets current balance.
        /// </summary>
        private SimpleBalance GetCurrentBalance()
        {
            // SingleOrDefault gives null when the account has no balance and throws if the query
            // returns more than one.
            var account = _form.BankingAccount.Account;

            var parameter = new QueryByDateParameter(account.MandatoryClient);

            parameter.Add(new AccountFilter(account));

            return PluginTransactionDataFacade.GetSimpleBalances(parameter).SingleOrDefault();
        }

        /// <summary>
        /// Booked movement dates are merged with the selected ones so the deadline never falls
        /// before existing bookings.
        /// </summary>
        private DateTime GetMaxBookedDate(IEnumerable<DateTime> allocationDates)
        {
            var date = GetBookedMovements().Select(m => m.EntryDate);

            return allocationDates.Union(date).Max();
        }

        private IEnumerable<BankMovement> GetMovements()
        {
            // Ordering by Id is what IsPossibleBalanceContinuity relies on to find the trailing
            // unbooked run.
            return PluginModelFacade.Select<BankMovement>(movement => movement.Account == _form.BankingAccount.Account).OrderBy(m => m.Id);
        }

        /// <summary>
        /// Passed to the report as a callback; returns an empty list when the client has no open
        /// item accounts with a main account.
        /// </summary>
        private List<SimpleBalance> GetOpenItemBalances(IMandatoryClient mandatoryClient)
        {
            var openItemAccounts = mandatoryClient.GetAvailableOpenItems().Where(o => o.MainAccount != null).ToList();
            var balances = new List<SimpleBalance>();
            if (openItemAccounts.Any())
            {
                var parameter = new QueryByDateParameter(mandatoryClient) { TransactionData = TransactionDataEnum.VALID };

                // Runs in its own new transaction; an exception is swallowed, so the caller gets
                // whatever was added before it, possibly nothing.
                using (var ts = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.Zero))
                {
                    try
                    {
                        // Keeps debtor balances whose single account is not deleted; Single()
                        // throws inside the try if a balance has other than one account.
                        var items = PluginTransactionDataFacade.GetSimpleBalances(parameter).Where(s => s.Accounts.Single().Degree == AccountDegree.DEBITOR && !s.Accounts.Single().IsDeleted);
                        balances.AddRange(items);
                        ts.Complete();
                    }
                    catch (Exception)
                    {
                        ts.Dispose();
                    }
                }
            }

            return balances;
        }

        /// <summary>
        ///     Gets all payments transmitted before executin bank movement allocation and not booked (essentially
        ///     lost)
        /// </summary>
        private IEnumerable<Instruction> GetOpenTransmittedInstructions()
        {
            // Instructions from this account that were transmitted but are neither booked nor tied
            // to a movement.
            return PluginModelFacade.GetAvailable<Instruction>()
                             .Where(instruction => (instruction.Source == _form.BankingAccount.Account) && instruction.Transmitted && !instruction.Booked && instruction.BankMovement == null);
        }

        private IEnumerable<BankMovementAllocation> GetSuggestions(ReportBankMovementAllocation report)
        {
            // Callback for the report, suggesting allocations only for the movements it found
            // bookable.
            return PluginSuggestBankMovementAllocation.Suggest(report.Client, report.OpenItemBalances, report.MovementsPossibleToBook.ToArray());
        }

        private void ShowMessageAllBooked()
        {
            MessageBox.Show(_form, "Alle Bankbewegungen wurden bereits verbucht.\n", "Alle Bankbewegungen verbucht");
        }

        /// <summary>
        /// Rebuilds the report for the selected account; when it cannot run, the reason goes to the
        /// form's status line instead.
        /// </summary>
        private void UpdateForm()
        {
            var bankingAccount = _form.BankingAccount;
            var account = bankingAccount?.Account;
            var mandatoryClient = account?.MandatoryClient;
            var defaultContra = GetDefaultContra(mandatoryClient);

            var report = new ReportBankMovementAllocation(
                GetCurrentBalance(),
                GetMovements().ToList(),
                GetOpenItemBalances,
                GetSuggestions,
                account,
                bankingAccount,
                defaultContra,
                _form);

            string status;

            if (CanExecute(report, out status))
            {
                // Finished is subscribed before Start so the end of the report is always seen.
                report.Finished += Report_Finished;
                report.Start();

                return;
            }

            _form.Status = status;
        }

        /// <summary>
        ///     Gets the default counter account of mandatory client or null.
        /// </summary>
        private IMainAccount GetDefaultContra(IMandatoryClient mandatoryClient)
        {
            // Returns the setting's payment account only when it uses open items; a null result
            // makes CanExecute refuse with the clearing account message.
            var setting = PluginModelFacade.GetAvailable<PaymentSetting>().Where(s => s.MandatoryClient == mandatoryClient).Recent();

            if ((setting?.Payment != null) && setting.Payment.UseOpenItems)
            {
                return setting.Payment;
            }

            return null;
        }
    }
}
