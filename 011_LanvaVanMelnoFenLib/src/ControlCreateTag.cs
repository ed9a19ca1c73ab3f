/*
 * Lets the user define a tag as a name plus a value in one of three formats: text, date or amount.
 * Names come from a combo box filled by SetKnownTags. Picking a known name fixes the format from
 * that tag, while an unknown name falls back to text and leaves the format choice open. The format
 * combo box decides which of three value editors is shown, and every edit raises OnChanged.
 * Callers check IsSufficient and then read TagName, plus TagValue as a string built according to
 * the chosen format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ControlCreateTag : ControlStandard
    {
        #region Fields

        /// <summary>
        /// Starts empty so the lookup in ComboBoxKnownTags_SelectedChanged works before
        /// SetKnownTags is called.
        /// </summary>
        private Tag[] _knownTags = new Tag[] { };
        private IContainer components;
        private TableLayoutPanel _tableLayoutPanel;
        private Label _labelName;
        private TextBox _textBoxValue;
        private Label _labelValue;
        private Label _labelFormat;
        private ComboBoxMelnoFen _comboBoxFormat;
        private Panel _panelValue;
        private NumericUpDown _numericUpDownValue;
        private ControlDatePicker _controlDatePickerValue;
        private ComboBoxMelnoFen _comboBoxKnownTags;

        #endregion Fields

        #region Constructors

        public ControlCreateTag()
        {
            InitializeComponent();
            // Runs before the SelectedChanged handler on _comboBoxFormat is attached, so the
            // initial format selection does not reach FormatChanged. SetupComboBoxFormat lays out
            // the editors itself instead.
            SetupComboBoxFormat();

            _comboBoxKnownTags.Changed += (a, b) => OnChanged();
            _comboBoxKnownTags.SelectedChanged += ComboBoxKnownTags_SelectedChanged;

            _comboBoxFormat.SelectedChanged += (a, b) => FormatChanged();

            // Sonst value Null
            _numericUpDownValue.Text = string.Empty;

            _textBoxValue.TextChanged += (a, b) => OnChanged();
            _numericUpDownValue.ValueChanged += (a, b) => OnChanged();
            _controlDatePickerValue.Changed += (a, b) => OnChanged();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Format indices follow the order of the items added in SetupComboBoxFormat: 0 is text, 1
        /// is date and 2 is amount.
        /// </summary>
        private bool IsFormatDate => _comboBoxFormat.SelectedIndex == 1;

        private bool IsFormatNumeric => _comboBoxFormat.SelectedIndex == 2;

        private bool IsFormatText => _comboBoxFormat.SelectedIndex == 0;

        public bool IsSufficient => GetIsSufficient();

        public string TagName => _comboBoxKnownTags.Text;
        public string TagValue => GetTagValue();

        #endregion Properties

        #region Methods

        public void SetKnownTags(IEnumerable<Tag> knownTags)
        {
            Condition.ArgumentIsNotNull(knownTags, nameof(knownTags));

            _knownTags = knownTags.ToArray();

            // Names are de-duplicated for display. When several tags share a name, the first one
            // in _knownTags later decides the format.
            foreach (var item in _knownTags.Select(t => t.Name).Distinct())
            {
                _comboBoxKnownTags.Add(item);
            }
        }

        private void AdjustControlsValue()
        {
            _textBoxValue.Visible = IsFormatText;
            _controlDatePickerValue.Visible = IsFormatDate;
            _numericUpDownValue.Visible = IsFormatNumeric;

            // Only the visible editor is docked to fill the value panel. With no format selected
            // (index -1), all three editors are hidden and docking stays as it was.
            if (_textBoxValue.Visible)
            {
                _controlDatePickerValue.Dock = DockStyle.None;
                _numericUpDownValue.Dock = DockStyle.None;
                _textBoxValue.Dock = DockStyle.Fill;
            }
            else if (_controlDatePickerValue.Visible)
            {
                _textBoxValue.Dock = DockStyle.None;
                _numericUpDownValue.Dock = DockStyle.None;
                _controlDatePickerValue.Dock = DockStyle.Fill;
            }
            else if (_numericUpDownValue.Visible)
            {
                _textBoxValue.Dock = DockStyle.None;
                _controlDatePickerValue.Dock = DockStyle.None;
                _numericUpDownValue.Dock = DockStyle.Fill;
            }
        }

        private void ComboBoxKnownTags_SelectedChanged(object sender, EventArgs e)
        {
            var tag = _knownTags.FirstOrDefault(t => t.Name == _comboBoxKnownTags.Text);

            // SetTextFormat disables the format box, so it is enabled again afterwards to let the
            // user choose a format for a new name.
            if (tag == null) { SetTextFormat(); _comboBoxFormat.Enabled = true; }
            else
            {
                // A tag that already has a value is judged by that value: a possible date wins
                // over a possible number, and anything else is text. Without a value,
                // RequestedFormat decides, and Currency maps to the amount editor.
                if (tag.HasValue)
                {
                    if (tag.IsDateFormatPossible()) { SetDateFormat(); }
                    else if (tag.IsNumericFormatPossible()) { SetNumericFormat(); }
                    else { SetTextFormat(); }
                }
                else
                {
                    switch (tag.RequestedFormat)
                    {
                        case TagFormat.Date: SetDateFormat(); break;
                        case TagFormat.Currency: SetNumericFormat(); break;
                        default: SetTextFormat(); break;
                    }
                }
            }

            OnChanged();
        }

        private void FormatChanged()
        {
            AdjustControlsValue();
            OnChanged();
        }

        private bool GetIsSufficient()
        {
            if (TagName.IsNullOrWhiteSpace()) { return false; }

            // The amount check looks at Text rather than Value, because Value always holds a
            // number. The constructor blanks Text, so an untouched amount field counts as missing.
            // Text format accepts an empty value.
            if (IsFormatDate) { return _controlDatePickerValue.Date.HasValue; }
            else if (IsFormatNumeric) { return !_numericUpDownValue.Text.IsNullOrWhiteSpace(); }

            return true;
        }

        private string GetTagValue()
        {
            // When no date is set, GetValueOrDefault yields the default DateTime, formatted with
            // the current culture.
            if (IsFormatDate) { return _controlDatePickerValue.Date.GetValueOrDefault().ToShortDateString(); }
            else if (IsFormatNumeric) { return _numericUpDownValue.Value.ToString(); }

            return _textBoxValue.Text;
        }

        private void SetDateFormat()
        {
            _comboBoxFormat.SelectedIndex = 1;
            _comboBoxFormat.Enabled = false;
        }

        private void SetNumericFormat()
        {
            _comboBoxFormat.SelectedIndex = 2;
            _comboBoxFormat.Enabled = false;
        }

        private void SetTextFormat()
        {
            _comboBoxFormat.SelectedIndex = 0;
            _comboBoxFormat.Enabled = false;
        }

        private void SetupComboBoxFormat()
        {
            _comboBoxFormat.Add("Text");
            _comboBoxFormat.Add("Datum");
            _comboBoxFormat.Add("Betrag");
            _comboBoxFormat.SelectedIndex = 0;

            AdjustControlsValue();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._comboBoxKnownTags = new ComboBoxMelnoFen();
            this._labelFormat = new System.Windows.Forms.Label();
            this._labelValue = new System.Windows.Forms.Label();
            this._labelName = new System.Windows.Forms.Label();
            this._comboBoxFormat = new ComboBoxMelnoFen();
            this._panelValue = new System.Windows.Forms.Panel();
            this._numericUpDownValue = new System.Windows.Forms.NumericUpDown();
            this._textBoxValue = new System.Windows.Forms.TextBox();
            this._controlDatePickerValue = new ControlDatePicker();
            this._tableLayoutPanel.SuspendLayout();
            this._panelValue.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownValue)).BeginInit();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 2;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 78F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Controls.Add(this._comboBoxKnownTags, 1, 0);
            this._tableLayoutPanel.Controls.Add(this._labelFormat, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._labelValue, 0, 2);
            this._tableLayoutPanel.Controls.Add(this._labelName, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._comboBoxFormat, 1, 1);
            this._tableLayoutPanel.Controls.Add(this._panelValue, 1, 2);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Margin = new System.Windows.Forms.Padding(2);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 4;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(373, 159);
            this._tableLayoutPanel.TabIndex = 0;
            // 
            // _comboBoxKnownTags
            // 
            this._comboBoxKnownTags.Alignments = new C1.Win.C1List.AlignHorzEnum[] { C1.Win.C1List.AlignHorzEnum.Near };
            this._comboBoxKnownTags.Captions = new string[] {
            "Merkmale"};
            this._comboBoxKnownTags.DisplayLimit = 0;
            this._comboBoxKnownTags.Dock = System.Windows.Forms.DockStyle.Fill;
            this._comboBoxKnownTags.Location = new System.Drawing.Point(81, 3);
            this._comboBoxKnownTags.Name = "_comboBoxKnownTags";
            this._comboBoxKnownTags.SelectedIndex = -1;
            this._comboBoxKnownTags.Size = new System.Drawing.Size(289, 18);
            this._comboBoxKnownTags.TabIndex = 1;
            this._comboBoxKnownTags.Widths = new int[] { 100};
            // 
            // _labelFormat
            // 
            this._labelFormat.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelFormat.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._labelFormat.Location = new System.Drawing.Point(0, 24);
            this._labelFormat.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this._labelFormat.Name = "_labelFormat";
            this._labelFormat.Size = new System.Drawing.Size(78, 21);
            this._labelFormat.TabIndex = 2;
            this._labelFormat.Text = "Format:";
            this._labelFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _labelValue
            // 
            this._labelValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelValue.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._labelValue.Location = new System.Drawing.Point(0, 48);
            this._labelValue.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this._labelValue.Name = "_labelValue";
            this._labelValue.Size = new System.Drawing.Size(78, 21);
            this._labelValue.TabIndex = 4;
            this._labelValue.Text = "Wert:";
            this._labelValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _labelName
            // 
            this._labelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this._labelName.Location = new System.Drawing.Point(0, 0);
            this._labelName.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this._labelName.Name = "_labelName";
            this._labelName.Size = new System.Drawing.Size(78, 21);
            this._labelName.TabIndex = 0;
            this._labelName.Text = "Name:";
            this._labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _comboBoxFormat
            // 
            this._comboBoxFormat.Alignments = new C1.Win.C1List.AlignHorzEnum[] { C1.Win.C1List.AlignHorzEnum.Near };
            this._comboBoxFormat.Captions = new string[] {
            "Formate"};
            this._comboBoxFormat.DisplayLimit = 0;
            this._comboBoxFormat.Dock = System.Windows.Forms.DockStyle.Fill;
            this._comboBoxFormat.Location = new System.Drawing.Point(81, 27);
            this._comboBoxFormat.Name = "_comboBoxFormat";
            this._comboBoxFormat.SelectedIndex = -1;
            this._comboBoxFormat.Size = new System.Drawing.Size(289, 18);
            this._comboBoxFormat.TabIndex = 4;
            this._comboBoxFormat.Widths = new int[] {
        100};
            // 
            // _panelValue
            // 
            this._panelValue.Controls.Add(this._numericUpDownValue);
            this._panelValue.Controls.Add(this._textBoxValue);
            this._panelValue.Controls.Add(this._controlDatePickerValue);
            this._panelValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelValue.Location = new System.Drawing.Point(81, 51);
            this._panelValue.Name = "_panelValue";
            this._panelValue.Size = new System.Drawing.Size(289, 18);
            this._panelValue.TabIndex = 6;
            // 
            // _numericUpDownValue
            // 
            this._numericUpDownValue.DecimalPlaces = 2;
            this._numericUpDownValue.Location = new System.Drawing.Point(87, 0);
            this._numericUpDownValue.Maximum = new decimal(new int[] {
            1215752191,
            23,
            0,
            131072});
            this._numericUpDownValue.Minimum = new decimal(new int[] {
            1215752191,
            23,
            0,
            -2147352576});
            this._numericUpDownValue.Name = "_numericUpDownValue";
            this._numericUpDownValue.Size = new System.Drawing.Size(72, 20);
            this._numericUpDownValue.TabIndex = 7;
            this._numericUpDownValue.ThousandsSeparator = true;
            // 
            // _textBoxValue
            // 
            this._textBoxValue.BackColor = System.Drawing.SystemColors.Window;
            this._textBoxValue.Dock = System.Windows.Forms.DockStyle.Left;
            this._textBoxValue.Location = new System.Drawing.Point(0, 0);
            this._textBoxValue.MaxLength = 100;
            this._textBoxValue.Name = "_textBoxValue";
            this._textBoxValue.Size = new System.Drawing.Size(81, 20);
            this._textBoxValue.TabIndex = 5;
            // 
            // _controlDatePickerValue
            // 
            this._controlDatePickerValue.Location = new System.Drawing.Point(181, 0);
            this._controlDatePickerValue.Name = "_controlDatePickerValue";
            this._controlDatePickerValue.Size = new System.Drawing.Size(87, 20);
            this._controlDatePickerValue.TabIndex = 6;
            this._controlDatePickerValue.TextNotAssigned = "-- fehlt --";
            // 
            // ControlCreateTag
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.LabelWidth = 78;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ControlCreateTag";
            this.Size = new System.Drawing.Size(373, 159);
            this._tableLayoutPanel.ResumeLayout(false);
            this._panelValue.ResumeLayout(false);
            this._panelValue.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._numericUpDownValue)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion Methods
    }
}
