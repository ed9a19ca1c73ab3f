/*
 * Lets the user pick a mandatory client and one of its banking accounts, shows bank movement
 * allocations in a grid, and turns button clicks into DemandBook, DemandOpenMovements and
 * DemandUpdate events for the host to handle. The form does no booking or loading itself; the host
 * reads SelectedAllocations and fills the form through the AddRange overloads, Clear and
 * SetOpenItemBalances. Banking accounts are kept in a private list and only the current client's
 * accounts reach the account combo box, refilled when the client selection changes. The Book,
 * Execute and Update buttons and the new-open-item menu entry are re-enabled after each change
 * that can affect them.
 */
using LanvaVan.Base.Lib;
using LanvaVan.Payment.AllocateBankMovements.Properties;
using LanvaVan.Payment.Lib;
using LanvaVan.MelnoFen.Lib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Payment.AllocateBankMovements
{
    public partial class FormAllocateBankMovements : FormStandard, ISettingMandatoryClient, INotifyPropertyChanged, ISettingsColumnsBase, ISettingsFormUserViewsBase, ISettingsFormUserViews
    {
        /// <summary>
        /// One of three conditions for enabling the Book button; the others are checked allocations
        /// and an unlocked account.
        /// </summary>
        private bool _allowBook;
        /// <summary>
        /// Holds the accounts of every client; the account combo box only ever shows the subset
        /// that belongs to the selected client.
        /// </summary>
        private readonly List<BankingAccount> _bankingAccounts = new List<BankingAccount>();

        public FormAllocateBankMovements()
        {
            InitializeComponent();

            var formKeyEvenHandler = new ReportFormKeyEventHandler(this);

            KeyDown += (sender, args) => formKeyEvenHandler.HandleKeyDown(args);

            // Searching goes through the allocation grid, so search results refer to its rows.
            _componentSearch.SimpleSearch = _controlAllocations;
            _toolStripManagementFormUserSettings.Form = this;

            // Starts with an empty width map, which is passed through to the allocation control.
            ColumnsWidth = new Dictionary<string, int>();
        }

        /// <summary>
        /// Raised by the Book button; handlers are expected to read SelectedAllocations.
        /// </summary>
        public event EventHandler DemandBook;

        public event EventHandler DemandOpenMovements;

        public event EventHandler DemandUpdate;

        [Category("Behavior")]
        
        [DefaultValue(false)]

        [Description("Angabe, ob das Verbuchen gestattet ist")]

        public bool AllowBook
        {
            get => _allowBook;

            set
            {
                _allowBook = value;

                // Re-evaluates the Book button at once, so setting this after the grid is filled
                // still takes effect.
                UpdateButtonBook();
            }
        }

        public BankingAccount BankingAccount
        {
            get => (BankingAccount)_comboBoxBankingAccount.Selected;

            set => _comboBoxBankingAccount.Selected = value;
        }

        public Dictionary<string, int> ColumnsOrder
        {
            get => _controlAllocations.ColumnsOrder;

            set => _controlAllocations.ColumnsOrder = value;
        }

        public Dictionary<string, int> ColumnsWidth
        {
            get => _controlAllocations.ColumnsWidth;

            set => _controlAllocations.ColumnsWidth = value;
        }

        public IMandatoryClient MandatoryClient
        {
            get => (IMandatoryClient)_comboBoxMandatoryClient.Selected;

            set
            {
                // The allocation control gets the client before the combo box, so it already holds
                // it when the combo box selection is set.
                _controlAllocations.MandatoryClient = value;

                _comboBoxMandatoryClient.Selected = value;
            }
        }

        public DynamicOpenItemCreator OpenItemCreator => _controlAllocations.OpenItemCreator;

        public IEnumerable<BankMovementAllocation> SelectedAllocations => _controlAllocations.Checked;

        public ToolStripManagementFormUserSettings ToolStripManagementFormUserSettings => _toolStripManagementFormUserSettings;

        public string[] VisibleColumns
        {
            get => _controlAllocations.VisibleColumns;

            set => _controlAllocations.VisibleColumns = value;
        }

        public bool VisibleMandatoryClient
        {
            // The row height 24 matches the fixed height of the client row in the layout table.
            set => _tableLayoutPanel.SetRowVisible(_comboBoxMandatoryClient, value, 24);

            get => _tableLayoutPanel.IsVisibleRow(_comboBoxMandatoryClient);
        }

        public void AddRange(IEnumerable<BankingAccount> bankAccounts)
        {
            // Only stores the accounts; the combo box is refilled from this list on the next
            // client selection change.
            _bankingAccounts.AddRange(bankAccounts);
        }

        public void AddRange(IEnumerable<IMandatoryClient> mandatoryClients)
        {
            _comboBoxMandatoryClient.Add(mandatoryClients);
        }

        public void AddRange(IEnumerable<BankMovementAllocation> allocations)
        {
            _controlAllocations.AddRange(allocations);

            // New rows can change whether anything is checked, so the Book button is rechecked.
            UpdateButtonBook();
        }

        public void Clear()
        {
            _controlAllocations.Clear();

            UpdateButtonBook();
        }

        public IEnumerable<BankingAccount> GetBankAccounts()
        {
            return _bankingAccounts.AsEnumerable();
        }

        public void SetOpenItemBalances(IEnumerable<SimpleBalance> balances)
        {
            _controlAllocations.SetOpenItemBalances(balances);

            // New balances can change whether the selected row may get a new open item.
            UpdateContextMenu();
        }

        private void ButtonBook_Click(object sender, EventArgs e)
        {
            OnDemandBook();
        }

        private void ButtonExecute_Click(object sender, EventArgs e)
        {
            // With nothing checked the request goes straight through; otherwise the user must
            // confirm, with No as the default button.
            if (SelectedAllocations.None() || AskDemandOpenMovementsPendingMovementsForBooking())
            {
                OnDemandOpenMovements();
            }
        }

        private static bool AskDemandOpenMovementsPendingMovementsForBooking()
        {
            return MessageBox.Show(Resources.QuestionTextDemandOpenBankMovementsPendingBankMovementsForBooking, Resources.MessageCaptionDemandOpenBankMovements, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        private void ButtonUpdate_Click(object sender, EventArgs e)
        {
            if (SelectedAllocations.None() || AskDemandUpdatePendingBankMovementsForBooking())
            {
                OnDemandUpdate();
            }
        }

        private static bool AskDemandUpdatePendingBankMovementsForBooking()
        {
            return MessageBox.Show(Resources.QuestionTextDemandUpdatePendingBankMovementsForBooking, Resources.MessageCaptionDemandUpdate, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        private void ComboBoxBankingAccounts_SelectedChanged(object sender, EventArgs e)
        {
            // Clearing the grid keeps rows from the previous account from being shown or booked
            // under the new one.
            _controlAllocations.Clear();

            UpdateButtons();
        }

        private void ComboBoxMandatoryClient_SelectedChanged(object sender, EventArgs e)
        {
            // Refilling the accounts must come first, because UpdateButtons reads the newly
            // selected account.
            UpdateBankingAccounts();

            UpdateButtons();
        }

        private void ControlAllocations_SelectedChanged(object sender, EventArgs e)
        {
            UpdateContextMenu();

            UpdateButtonBook();
        }

        private void OnDemandBook()
        {
            DemandBook?.Invoke(this, EventArgs.Empty);
        }

        private void OnDemandOpenMovements()
        {
            DemandOpenMovements?.Invoke(this, EventArgs.Empty);
        }

        private void OnDemandUpdate()
        {
            DemandUpdate?.Invoke(this, EventArgs.Empty);
        }

        private void ShowDialogForNewOpenItem()
        {
            // The dialog is prefilled with the purpose lines of the selected row's bank movement;
            // the menu item that opens it is enabled only while that row can take a new open item.
            var form = new FormNewOpenItemForBankMovement
            {
                Purpose = _controlAllocations.Selected.BankMovement.PurposeLines
            };

            if (DialogResult.OK == form.ShowDialog(this))
            {
                // Only a confirmed dialog assigns the new open item to the selected row.
                _controlAllocations.AssignNewOpenItem(form.OpenItemNumber, form.OpenItemName, form.OpenItemDescription);
            }
        }

        private void ToolStripMenuItemNewOpenItem_Click(object sender, EventArgs e)
        {
            ShowDialogForNewOpenItem();
        }

        private void UpdateBankingAccounts()
        {
            _comboBoxBankingAccount.Clear();

            // Keeps only accounts whose owning client equals the selected one, in default order
            // and then by number.
            var accounts = _bankingAccounts.Where(a => a.Account.MandatoryClient == MandatoryClient)
                                           .OrderByDefault()
                                           .ThenByNumber()
                                           .ToList();

            _comboBoxBankingAccount.Add(accounts);

            // With no matching accounts nothing is selected, so Execute and Update stay disabled.
            if (accounts.Any())
            {
                _comboBoxBankingAccount.Selected = accounts.First();
            }
        }

        private void UpdateButtonBook()
        {
            _buttonBook.Enabled = _allowBook && SelectedAllocations.Any() && !BankingAccount.Account.IsLocked;
        }

        private void UpdateButtons()
        {
            _buttonExecute.Enabled = BankingAccount != null;

            // Update additionally requires the account to be usable; Execute only needs an
            // account.
            _buttonUpdate.Enabled = BankingAccount != null && BankingAccount.IsUsable;
        }

        private void UpdateContextMenu()
        {
            _toolStripMenuItemNewOpenItem.Enabled = _controlAllocations.SelectedIsAssignableNewOpenItem;
        }
    }
}
