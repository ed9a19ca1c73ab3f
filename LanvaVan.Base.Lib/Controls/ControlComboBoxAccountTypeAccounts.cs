/*
 * Shows an account-type combo box next to a drop-down button in a two-column layout, and keeps the
 * chosen type plus a list of checked accounts as the filter. Combo index 0 is the no-filter entry,
 * so any index i above 0 stands for _accountTypes[i - 1]. FillAccountTypes rebuilds the items
 * under the _filling flag and raises AccountTypeChanged at most once per refill. The accounts menu
 * is rebuilt from the chosen type each time it opens. Every check or uncheck goes through
 * SetAccounts, which refreshes the button via UpdateText.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Ein Kontenfilter: links die Kontoart, rechts ein Ausklappmenü, in dem Konten dieser Art
    /// angehakt werden. Ohne angehakte Konten filtert er nicht.
    /// </summary>
    public class ControlComboBoxAccountTypeAccounts : ControlStandard
    {
        private const string _NO_ACCOUNT_TYPE = "(kein Filter)";

        private readonly TableLayoutPanel _tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1, Margin = new Padding(0) };
        private readonly ComboBox _comboBoxAccountType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill, Margin = new Padding(0, 0, 2, 0) };
        private readonly ToolStrip _toolStrip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false, Margin = new Padding(0) };
        private readonly ToolStripDropDownButton _dropDownButtonAccounts = new ToolStripDropDownButton { DisplayStyle = ToolStripItemDisplayStyle.Text, AutoToolTip = true };
        /// <summary>
        /// Kept in combo order, but shifted by one because of the leading no-filter entry.
        /// </summary>
        private readonly List<IAccountType> _accountTypes = new List<IAccountType>();
        private readonly List<IAccount> _accounts = new List<IAccount>();
        /// <summary>
        /// True while FillAccountTypes rewrites the combo items, so the SelectedIndexChanged events
        /// raised by clearing and reselecting are ignored.
        /// </summary>
        private bool _filling;

        public ControlComboBoxAccountTypeAccounts()
        {
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _toolStrip.Items.Add(_dropDownButtonAccounts);
            _tableLayoutPanel.Controls.Add(_comboBoxAccountType, 0, 0);
            _tableLayoutPanel.Controls.Add(_toolStrip, 1, 0);
            Controls.Add(_tableLayoutPanel);

            _comboBoxAccountType.SelectedIndexChanged += ComboBoxAccountType_SelectedIndexChanged;
            _dropDownButtonAccounts.DropDownOpening += DropDownButtonAccounts_DropDownOpening;
            // Das Menü bleibt offen, solange Konten angehakt werden.
            _dropDownButtonAccounts.DropDown.Closing += (sender, e) => e.Cancel = e.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
            // A placeholder entry, which DropDownOpening clears before it lists the real accounts.
            _dropDownButtonAccounts.DropDownItems.Add(new ToolStripMenuItem());
            // Puts the no-filter entry in place and selects it, which also disables the accounts
            // button and sets its text.
            Clear();
        }

        public event EventHandler AccountTypeChanged;

        [DefaultValue(null)]
        public IAccountType AccountType
        {
            // An index of 0 or below yields null; that covers the no-filter entry and the empty
            // selection left by Items.Clear.
            get => _comboBoxAccountType.SelectedIndex > 0 ? _accountTypes[_comboBoxAccountType.SelectedIndex - 1] : null;
            // A type that is not in the list, or null, gives IndexOf -1 and so selects index 0,
            // the no-filter entry. A real change raises SelectedIndexChanged and, through it,
            // AccountTypeChanged.
            set => _comboBoxAccountType.SelectedIndex = _accountTypes.IndexOf(value) + 1;
        }

        /// <summary> Bietet die Kontoarten an; die gewählte bleibt, solange sie darunter ist. </summary>
        public void AddRange(IEnumerable<IAccountType> accountTypes)
        {
            // Captured before the list grows. New types are appended, so the selected type keeps
            // its index.
            var selected = AccountType;
            _accountTypes.AddRange(accountTypes);
            FillAccountTypes(selected);
        }

        /// <summary> Entfernt alle Kontoarten; damit ist auch kein Konto mehr gewählt. </summary>
        public void Clear()
        {
            _accountTypes.Clear();
            FillAccountTypes(null);
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the internal list.
        /// </summary>
        public IEnumerable<IAccount> GetAccounts() => _accounts.ToList();

        public void SetAccounts(List<IAccount> accounts)
        {
            _accounts.Clear();
            // Null counts as an empty list, which means no account filter.
            _accounts.AddRange(accounts ?? Enumerable.Empty<IAccount>());
            UpdateText();
            OnChanged();
        }

        private void FillAccountTypes(IAccountType selected)
        {
            // Read before Items.Clear, because clearing drops the selection and would make
            // AccountType null.
            var previous = AccountType;
            _filling = true;
            _comboBoxAccountType.Items.Clear();
            _comboBoxAccountType.Items.Add(_NO_ACCOUNT_TYPE);
            _comboBoxAccountType.Items.AddRange(_accountTypes.Select(t => (object)t.ToString()).ToArray());
            _comboBoxAccountType.SelectedIndex = _accountTypes.IndexOf(selected) + 1;
            _filling = false;
            // Reference comparison, so the event fires only if the refill lost or changed the
            // selection, for example Clear() while a type was chosen.
            if (previous != AccountType)
            {
                OnAccountTypeChanged();
            }
            UpdateText();
        }

        private void OnAccountTypeChanged()
        {
            AccountTypeChanged?.Invoke(this, EventArgs.Empty);
            OnChanged();
        }

        private void UpdateText()
        {
            // Accounts can only be picked once a type is chosen.
            _dropDownButtonAccounts.Enabled = AccountType != null;
            // For example, accounts numbered 4000 and 4100 give the text "4000, 4100". The tooltip
            // lists each account's ToString on its own line.
            _dropDownButtonAccounts.Text = _accounts.Any() ? string.Join(", ", _accounts.Select(a => a.Number)) : "alle Konten";
            _dropDownButtonAccounts.ToolTipText = _accounts.Any() ? string.Join("\n", _accounts) : "alle Konten";
        }

        private void ComboBoxAccountType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_filling)
            {
                OnAccountTypeChanged();
                UpdateText();
            }
        }

        private void DropDownButtonAccounts_DropDownOpening(object sender, EventArgs e)
        {
            _dropDownButtonAccounts.DropDownItems.Clear();
            // Without a chosen type the menu stays empty.
            foreach (var account in AccountType?.GetAvailableAccounts() ?? Enumerable.Empty<IAccount>())
            {
                // Checked is set in the initializer before the handler is attached, so building
                // the menu raises no CheckedChanged.
                var item = new ToolStripMenuItem(account.ToString()) { Checked = _accounts.Contains(account), CheckOnClick = true, Tag = account };
                item.CheckedChanged += (s, args) =>
                {
                    // Rebuilds the selection without this account and appends it again if it is
                    // checked. Newly checked accounts therefore go to the end, and the button text
                    // follows the order of checking.
                    var accounts = _accounts.Where(a => a != account).ToList();
                    if (item.Checked)
                    {
                        accounts.Add(account);
                    }
                    SetAccounts(accounts);
                };
                _dropDownButtonAccounts.DropDownItems.Add(item);
            }
        }
    }
}
