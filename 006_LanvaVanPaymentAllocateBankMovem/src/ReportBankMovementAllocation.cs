/*
 * Prepares proposed bookings for a bank account's movements and shows them on a
 * FormAllocateBankMovements. The constructor picks the movements that may still be booked. Start
 * prepares the form and runs a BackgroundWorker that loads open item balances, asks the suggestion
 * delegate for allocations and gives each remaining movement a default allocation. When the worker
 * ends, the results fill the form and Finished is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.Payment.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.AllocateBankMovements {
    public class ReportBankMovementAllocation {
        public delegate List<SimpleBalance> LoadOpenItemBalances(IMandatoryClient mandatoryClient);
        public delegate IEnumerable<BankMovementAllocation> LoadSuggestions(ReportBankMovementAllocation report);
        readonly List<BankMovementAllocation> _allocations = new List<BankMovementAllocation>();
        readonly LoadOpenItemBalances _getOpenItemBalances;
        readonly LoadSuggestions _getSuggestions;
        readonly List<SimpleBalance> _openItemBalances = new List<SimpleBalance>();
        readonly List<BankMovement> _movementsPossibleToBook;
        /// <summary>
        /// Cancellation lets closing the form stop the work between steps, and progress reports go
        /// to the form.
        /// </summary>
        readonly BackgroundWorker _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        public event EventHandler Finished;
        public ReportBankMovementAllocation(SimpleBalance accountBalance, List<BankMovement> movements, LoadOpenItemBalances getOpenItemBalances, LoadSuggestions getSuggestions, IMainAccount accountForBankAccount, BankingAccount bankingAccount, IMainAccount defaultContra, FormAllocateBankMovements form) {
            movements.ArgumentIsNotNull("movements");
            getOpenItemBalances.ArgumentIsNotNull("getOpenItemBalances");
            getSuggestions.ArgumentIsNotNull("getSuggestions");
            form.ArgumentIsNotNull("form");

            // Once anything is booked, only the unbooked run at the end counts: for Booked flags
            // [true, false, true, false, false] only the last two qualify.
            if (movements.Any(m => m.Booked)) {
                _movementsPossibleToBook = movements.AsEnumerable().Reverse().TakeWhile(m => !m.Booked).Reverse().ToList();
            } else if (accountBalance == null) {
                // Without a balance, booking starts at the first movement whose PreBalance is 0,
                // that one included; if none is 0, all movements qualify.
                _movementsPossibleToBook = movements.Any(m => m.PreBalance == 0) ? movements.SkipWhile(m => m.PreBalance != 0).ToList() : movements.ToList();
            } else {
                // An entry date equal to the balance's last change is excluded.
                _movementsPossibleToBook = movements.Where(m => m.EntryDate > accountBalance.LastChange).ToList();
            }

            _getOpenItemBalances = getOpenItemBalances;
            _getSuggestions = getSuggestions;

            AccountForBankAccount = accountForBankAccount;
            BankingAccount = bankingAccount;
            DefaultContra = defaultContra;
            Form = form;

            _worker.DoWork += Worker_DoWork;
            _worker.ProgressChanged += Worker_ProgressChanged;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }
        public IMainAccount AccountForBankAccount { get; }
        public IEnumerable<BankMovementAllocation> Allocations => _allocations;
        public BankingAccount BankingAccount { get; }
        public IMandatoryClient Client => AccountForBankAccount.MandatoryClient;
        public IMainAccount DefaultContra { get; }

        public Exception Error { get; private set; }

        public FormAllocateBankMovements Form { get; }

        public List<BankMovement> MovementsPossibleToBook => _movementsPossibleToBook;

        public IEnumerable<SimpleBalance> OpenItemBalances => _openItemBalances;

        void OnFinished() {
            Finished?.Invoke(this, EventArgs.Empty);
        }
        void Form_Closing(object sender, CancelEventArgs e) {
            _worker.CancelAsync();
        }

        /// <summary>
        /// Runs off the UI thread. Each step checks CancellationPending first, so a cancel skips
        /// the later steps but not one already running. Suggestions must come first because the
        /// default allocations only fill the movements they leave out.
        /// </summary>
        void Worker_DoWork(object sender, DoWorkEventArgs e) {
            if (!_worker.CancellationPending) _worker.ReportProgress(0, "Bankbewegungen werden geladen");
            if (!_worker.CancellationPending) {
                _worker.ReportProgress(40, "Buchungsvorschläge werden erstellt.");
                LoadSuggestedAllocations();
            }
            if (!_worker.CancellationPending) {
                _worker.ReportProgress(80, "Buchungsvorschläge werden erstellt.");
                CreateAllocationsForMovementsWithoutSuggestion();
            }
        }

        void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            Form.Progress = e.ProgressPercentage;
            Form.Status = (string)e.UserState;
        }

        /// <summary>
        /// The closing handler is detached first, so a later close no longer cancels this worker.
        /// The form is touched only while its handle exists and it is not disposed. A cancelled run
        /// leaves the form unfilled, but EndUpdate still matches Start's BeginUpdate, and Finished
        /// is raised in every case.
        /// </summary>
        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            Form.Closing -= Form_Closing;
            Error = e.Error;
            if (Form.IsHandleCreated && !Form.IsDisposed && !Form.Disposing) {
                if (!e.Cancelled) FillForm();
                Form.Progress = 100;
                Form.Status = string.Empty;
                Form.EndUpdate();
            }
            OnFinished();
        }

        /// <summary>
        /// Calling Start again while the worker is busy makes RunWorkerAsync throw
        /// InvalidOperationException.
        /// </summary>
        public void Start() {
            Form.Clear();
            Form.MandatoryClient = Client;
            Form.Status = LanvaVan.Base.ReportsLib.Properties.Resources.StatusLoadingAccountingData;
            Form.BeginUpdate();
            Form.Closing += Form_Closing;
            _worker.RunWorkerAsync();
        }

        void CreateAllocationsForMovementsWithoutSuggestion() {
            var movementsWithSuggestion = _allocations.Select(a => a.BankMovement).ToList();
            // Except compares with BankMovement's equality; each unmatched movement gets
            // DefaultContra with an amount of 0m.
            var movementsWithoutSuggestion = _movementsPossibleToBook.Except(movementsWithSuggestion).ToList();
            if (movementsWithoutSuggestion.Any()) {
                foreach (var m in movementsWithoutSuggestion) _allocations.Add(new BankMovementAllocation(m, DefaultContra, 0m));
            }
        }

        void FillForm() {
            if (_openItemBalances.Any()) Form.SetOpenItemBalances(_openItemBalances);
            // Rows appear in ascending movement Id rather than in the order the allocations were
            // added.
            if (_allocations.Any()) Form.AddRange(_allocations.OrderBy(a => a.BankMovement.Id));
        }

        void LoadSuggestedAllocations() {
            _allocations.Clear();
            _openItemBalances.Clear();
            // Balances are loaded before the suggestion delegate runs, because that delegate
            // receives this report and can read OpenItemBalances. With nothing to book, neither
            // delegate is called and both lists stay empty.
            if (_movementsPossibleToBook.Any()) {
                var openItemBalanceList = _getOpenItemBalances(Client);
                _openItemBalances.AddRange(openItemBalanceList);
                var allocations = _getSuggestions(this);
                _allocations.AddRange(allocations);
            }
        }
    }
}
