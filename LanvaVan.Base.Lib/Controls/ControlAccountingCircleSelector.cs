/*
 * Lets a report choose mandatory client, assessment, accounting unit, transaction data, account
 * type and account through six combo boxes in a two-column table. The lists of clients,
 * assessments and units are set from outside through AddRange; account types depend on the
 * selected client and accounts on the selected type, so a change cascades down through Fill. Each
 * combo box entry wraps its object in a Choice, and a Choice with a null value is the "alle"
 * entry. Hiding rows changes the table's height and raises PreferredHeightChanged.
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
    /// Die Auswahl, welche Buchungskreise eine Auswertung liest: Mandant, Bewertung, Buchungsstelle,
    /// Buchungsdaten, Kontoart und Konto, je eine Zeile mit Beschriftung. Ausgeblendete Zeilen
    /// zählen nicht zur bevorzugten Höhe. Belegart und erfassender Benutzer werden nur
    /// weitergereicht; eine Auswahl dafür bietet das Steuerelement nicht an.
    /// </summary>
    public class ControlAccountingCircleSelector : ControlStandard
    {
        /// <summary>
        /// Height in pixels of each visible row; hidden rows get height 0, so PreferredHeight is
        /// this value times the number of visible rows.
        /// </summary>
        private const int _ROW_HEIGHT = 24;

        private readonly TableLayoutPanel _tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Margin = new Padding(0) };
        private readonly ComboBox _comboBoxMandatoryClient = CreateComboBox();
        private readonly ComboBox _comboBoxAssessment = CreateComboBox();
        private readonly ComboBox _comboBoxAccountingUnit = CreateComboBox();
        private readonly ComboBox _comboBoxTransactionData = CreateComboBox();
        private readonly ComboBox _comboBoxAccountType = CreateComboBox();
        private readonly ComboBox _comboBoxAccount = CreateComboBox();
        private List<IMandatoryClient> _mandatoryClients = new List<IMandatoryClient>();
        private List<Assessment> _assessments = new List<Assessment>();
        private List<IAccountingUnit> _accountingUnits = new List<IAccountingUnit>();
        /// <summary>
        /// Only the client and account type combos have extra actions: choosing a client refills
        /// the account types, choosing an account type refills the accounts, and each raises its
        /// own event.
        /// </summary>
        private readonly Dictionary<ComboBox, Action> _selectionActions = new Dictionary<ComboBox, Action>();
        // Mandant, Bewertung, Buchungsstelle, Buchungsdaten, Kontoart, Konto
        private readonly bool[] _visibleRows = { true, true, true, true, true, true };
        private AccountDegree _accountDegree = AccountDegree.AccountType;
        private bool _showAccountDegreeOpenItem = true;
        /// <summary>
        /// True while Fill rebuilds a list, so the SelectedIndexChanged handler ignores the
        /// intermediate clearing and reselection.
        /// </summary>
        private bool _filling;

        public ControlAccountingCircleSelector()
        {
            // The label column is fixed at 104 pixels and the combo column takes the rest.
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 104F));
            _tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // The order of these calls fixes the row indices used by _visibleRows and the Show
            // properties.
            AddRow("Mandant:", _comboBoxMandatoryClient);
            AddRow("Bewertung:", _comboBoxAssessment);
            AddRow("Buchungsstelle:", _comboBoxAccountingUnit);
            AddRow("Buchungsdaten:", _comboBoxTransactionData);
            AddRow("Kontoart:", _comboBoxAccountType);
            AddRow("Konto:", _comboBoxAccount);
            Controls.Add(_tableLayoutPanel);

            _selectionActions[_comboBoxMandatoryClient] = () => { UpdateAccountTypes(); MandatoryClientChanged?.Invoke(this, EventArgs.Empty); };
            _selectionActions[_comboBoxAccountType] = () => { UpdateAccounts(); AccountTypeChanged?.Invoke(this, EventArgs.Empty); };
            foreach (var comboBox in new[] { _comboBoxMandatoryClient, _comboBoxAssessment, _comboBoxAccountingUnit, _comboBoxTransactionData, _comboBoxAccountType, _comboBoxAccount })
            {
                // Outside Fill, every change of a selection, by the user or by code, goes through
                // OnSelectionChanged.
                comboBox.SelectedIndexChanged += (sender, e) => { if (!_filling) OnSelectionChanged(comboBox); };
            }
            // Transaction data lists every enum value without an "alle" entry and starts at
            // Original; units start empty with only the "alle" entry until AddRange supplies them.
            Fill(_comboBoxTransactionData, Enum.GetValues(typeof(TransactionDataEnum)).Cast<TransactionDataEnum>(), TransactionDataEnum.Original, null, t => t.ToDisplayName());
            Fill(_comboBoxAccountingUnit, _accountingUnits, null, "alle");
            UpdateRows();
        }

        public event EventHandler AccountTypeChanged;

        public event EventHandler MandatoryClientChanged;

        public event EventHandler PreferredHeightChanged;

        [DefaultValue(null)]
        public IAccount Account
        {
            get => GetSelected<IAccount>(_comboBoxAccount);
            // A changed SelectedIndex raises SelectedIndexChanged, so setting a property runs the
            // same cascade and OnChanged as a user selection.
            set => Select(_comboBoxAccount, value);
        }

        /// <summary> Die Ebene der wählbaren Kontoarten; AccountType bietet alle Arten an. </summary>
        [DefaultValue(AccountDegree.AccountType)]
        public AccountDegree AccountDegree
        {
            get => _accountDegree;
            // Changing the degree refills the account types at once; if the selected type drops
            // out, the account list follows through the cascade.
            set { _accountDegree = value; UpdateAccountTypes(); }
        }

        [DefaultValue(null)]
        public IAccountType AccountType
        {
            get => GetSelected<IAccountType>(_comboBoxAccountType);
            set => Select(_comboBoxAccountType, value);
        }

        /// <summary> Die gewählte Buchungsstelle, null für alle. </summary>
        [DefaultValue(null)]
        public IAccountingUnit AccountingUnit
        {
            get => GetSelected<IAccountingUnit>(_comboBoxAccountingUnit);
            set => Select(_comboBoxAccountingUnit, value);
        }

        [DefaultValue(null)]
        public Assessment Assessment
        {
            get => GetSelected<Assessment>(_comboBoxAssessment);
            set => Select(_comboBoxAssessment, value);
        }

        [DefaultValue(null)]
        public IDocumentType DocumentType { get; set; }

        [DefaultValue(null)]
        public IMandatoryClient MandatoryClient
        {
            get => GetSelected<IMandatoryClient>(_comboBoxMandatoryClient);
            set => Select(_comboBoxMandatoryClient, value);
        }

        /// <summary> Die Höhe der sichtbaren Zeilen. </summary>
        public int PreferredHeight => _tableLayoutPanel.RowStyles.Cast<RowStyle>().Sum(r => (int)r.Height);

        [DefaultValue(true)]
        public bool ShowAccount
        {
            get => _visibleRows[5];
            set { _visibleRows[5] = value; UpdateRows(); }
        }

        /// <summary> Ob die Kontoarten der offenen Posten wählbar sind. </summary>
        [DefaultValue(true)]
        public bool ShowAccountDegreeOpenItem
        {
            get => _showAccountDegreeOpenItem;
            set { _showAccountDegreeOpenItem = value; UpdateAccountTypes(); }
        }

        [DefaultValue(true)]
        public bool ShowAccountingUnit
        {
            get => _visibleRows[2];
            set { _visibleRows[2] = value; UpdateRows(); }
        }

        [DefaultValue(true)]
        public bool ShowAssessment
        {
            get => _visibleRows[1];
            set { _visibleRows[1] = value; UpdateRows(); }
        }

        [DefaultValue(false)]
        public bool ShowDocumentType { get; set; }

        [DefaultValue(true)]
        public bool ShowMandatoryClient
        {
            get => _visibleRows[0];
            set { _visibleRows[0] = value; UpdateRows(); }
        }

        [DefaultValue(false)]
        public bool ShowUser { get; set; }

        [DefaultValue(TransactionDataEnum.Original)]
        public TransactionDataEnum TransactionData
        {
            // With nothing selected GetSelected yields null, so the property reads Original.
            get => GetSelected<TransactionDataEnum?>(_comboBoxTransactionData) ?? TransactionDataEnum.Original;
            set => Select(_comboBoxTransactionData, value);
        }

        [DefaultValue(null)]
        public User UserCreation { get; set; }

        public void AddRange(IEnumerable<Assessment> assessments)
        {
            _assessments = assessments.ToList();
            // Fill keeps the current assessment if it is still in the new list; otherwise the
            // combo ends up with no selection, since it has no "alle" entry.
            Fill(_comboBoxAssessment, _assessments, Assessment, null);
        }

        public void AddRange(IEnumerable<IMandatoryClient> mandatoryClients)
        {
            _mandatoryClients = mandatoryClients.ToList();
            Fill(_comboBoxMandatoryClient, _mandatoryClients, MandatoryClient, null);
        }

        public void AddRange(IEnumerable<IAccountingUnit> accountingUnits)
        {
            _accountingUnits = accountingUnits.ToList();
            // Thanks to the "alle" entry, a unit missing from the new list falls back to "alle",
            // which reads as null.
            Fill(_comboBoxAccountingUnit, _accountingUnits, AccountingUnit, "alle");
        }

        /// <summary>
        /// The Get methods return copies, so callers cannot change the stored lists.
        /// </summary>
        public IEnumerable<IAccountingUnit> GetAccountingUnits() => _accountingUnits.ToList();

        public IEnumerable<Assessment> GetAssessments() => _assessments.ToList();

        public IEnumerable<IMandatoryClient> GetMandatoryClients() => _mandatoryClients.ToList();

        /// <summary> Die Auswahl als Text, etwa "Musterverein e.V., Prüfung, 2026, Originalbeträge, Gruppierung KST"; höchstens maxLength Zeichen. </summary>
        public string ToStringSelection(string additionalBeforeTransactionData, string additionalAfterTransactionData, int maxLength)
        {
            // Null and empty parts are left out, e.g. client "A", no assessment, no unit and
            // before-text "2026" give "A, 2026, " followed by the transaction data name; the
            // result is then cut to maxLength characters.
            var parts = new object[] { MandatoryClient, Assessment, AccountingUnit, additionalBeforeTransactionData, ToStringTransactionData(), additionalAfterTransactionData };
            var text = string.Join(", ", parts.Select(p => p?.ToString()).Where(p => !string.IsNullOrEmpty(p)));
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        public string ToStringTransactionData() => TransactionData.ToDisplayName();

        private static ComboBox CreateComboBox()
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill, Margin = new Padding(0, 0, 0, 2) };
        }

        private void AddRow(string caption, ComboBox comboBox)
        {
            _tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, _ROW_HEIGHT));
            // The new row's index is the number of row styles minus one; the label goes to column
            // 0 and the combo to column 1, where UpdateRows later finds them by position.
            _tableLayoutPanel.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft, Margin = new Padding(0) }, 0, _tableLayoutPanel.RowStyles.Count - 1);
            _tableLayoutPanel.Controls.Add(comboBox, 1, _tableLayoutPanel.RowStyles.Count - 1);
            _tableLayoutPanel.RowCount = _tableLayoutPanel.RowStyles.Count;
        }

        /// <summary> Füllt die Auswahlliste und behält die Auswahl, solange sie in der Liste steht; noneText bietet "keine Auswahl" (null) an. </summary>
        private void Fill<T>(ComboBox comboBox, IEnumerable<T> items, T selected, string noneText, Func<T, string> toString = null)
        {
            // The previous value is compared after refilling, so listeners hear of a change only
            // when the selected object really differs.
            var previous = comboBox.SelectedItem;
            _filling = true;
            comboBox.BeginUpdate();
            comboBox.Items.Clear();
            if (noneText != null)
            {
                comboBox.Items.Add(new Choice(null, noneText));
            }
            comboBox.Items.AddRange(items.Select(i => (object)new Choice(i, toString?.Invoke(i) ?? i?.ToString())).ToArray());
            comboBox.EndUpdate();
            var index = comboBox.Items.Cast<Choice>().ToList().FindIndex(c => Equals(c.Value, selected));
            // If the wanted object is gone, the "alle" entry is chosen when present, otherwise
            // nothing (-1); a null selected value matches the "alle" entry directly.
            comboBox.SelectedIndex = index >= 0 ? index : comboBox.Items.Count > 0 && noneText != null ? 0 : -1;
            _filling = false;
            if (!Equals((previous as Choice)?.Value, (comboBox.SelectedItem as Choice)?.Value))
            {
                OnSelectionChanged(comboBox);
            }
        }

        private T GetSelected<T>(ComboBox comboBox)
        {
            // No selection and the "alle" entry both give default(T), i.e. null for reference
            // types.
            return comboBox.SelectedItem is Choice choice && choice.Value is T value ? value : default(T);
        }

        private void OnSelectionChanged(ComboBox comboBox)
        {
            Action action;
            if (_selectionActions.TryGetValue(comboBox, out action))
            {
                action();
            }
            // OnChanged runs for every combo box, after the combo's own action, so dependent lists
            // are already refilled.
            OnChanged();
        }

        private void Select(ComboBox comboBox, object value)
        {
            var index = comboBox.Items.Cast<Choice>().ToList().FindIndex(c => Equals(c.Value, value));
            // A value not in the list clears the selection, except null, which selects the "alle"
            // entry when the list has one.
            if (index < 0 && value == null && comboBox.Items.Count > 0 && ((Choice)comboBox.Items[0]).Value == null)
            {
                index = 0;
            }
            comboBox.SelectedIndex = index;
        }

        private void UpdateAccounts()
        {
            // Without a selected account type the list holds only "alle"; the current account is
            // kept if the new type still offers it.
            Fill(_comboBoxAccount, AccountType?.GetAvailableAccounts() ?? Enumerable.Empty<IAccount>(), Account, "alle");
        }

        private void UpdateAccountTypes()
        {
            // Without a selected client there are no account types, so the type selection becomes
            // empty; if a type was selected before, the account list is then refilled with only
            // "alle".
            var types = (MandatoryClient?.GetAvailableAccountTypes() ?? Enumerable.Empty<IAccountType>())
                .Where(t => _accountDegree == AccountDegree.AccountType || t.ToAccountDegree() == _accountDegree)
                .Where(t => _showAccountDegreeOpenItem || t.ToAccountDegree() != AccountDegree.OpenItem);
            Fill(_comboBoxAccountType, types, AccountType, null);
        }

        private void UpdateRows()
        {
            // The height is measured before and after, so PreferredHeightChanged fires only when
            // the visibility change alters the total.
            var height = PreferredHeight;
            for (var row = 0; row < _visibleRows.Length; row++)
            {
                _tableLayoutPanel.RowStyles[row].Height = _visibleRows[row] ? _ROW_HEIGHT : 0;
                // Label and combo are hidden together with the row, whose height is set to 0.
                _tableLayoutPanel.GetControlFromPosition(0, row).Visible = _visibleRows[row];
                _tableLayoutPanel.GetControlFromPosition(1, row).Visible = _visibleRows[row];
            }
            if (height != PreferredHeight)
            {
                PreferredHeightChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary> Ein Eintrag einer Auswahlliste: das Objekt (auch null) und sein Text. </summary>
        private sealed class Choice
        {
            public Choice(object value, string text)
            {
                Value = value;
                Text = text;
            }

            public object Value { get; }

            public string Text { get; }

            public override string ToString() => Text;
        }
    }
}
