/*
 * WinForms control for editing a mandate's number, name, description and signature date. Set loads
 * an internal account into the fields with change notification switched off. The two change
 * handlers then raise OnChanged only when a field differs from the loaded account, or when none is
 * loaded. ReadOnly passes its state to the child controls, and MandateStart clamps dates to the
 * picker's range.
 */
using LanvaVan.Base.Lib;
using LanvaVan.Payment.Lib.Properties;
using LanvaVan.MelnoFen.Lib;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Payment.Lib
{
    public class ControlMandate : ControlStandard
    {
        /// <summary>
        /// The account last passed to Set; the change handlers compare the fields against it.
        /// </summary>
        private IInternalAccount _current;
        private bool _readOnly;
        private IContainer components;
        private TableLayoutPanel _tableLayoutPanelContent;
        private Label _labelSignature;
        private ControlNumberNameDescription _controlNumberNameDescription;
        private DateTimePicker _dateTimePickerSignature;


        public ControlMandate()
        {
            InitializeComponent();
            _controlNumberNameDescription.Changed += ControlNumberNameDescription_Changed;
            _dateTimePickerSignature.ValueChanged += DateTimePickerSignature_ValueChanged;
        }


        public string MandateDescription { get => _controlNumberNameDescription.DisplayDescription; set => _controlNumberNameDescription.DisplayDescription = value; }
        public string MandateName { get => _controlNumberNameDescription.DisplayName; set => _controlNumberNameDescription.DisplayName = value; }
        public string MandateNumber { get => _controlNumberNameDescription.DisplayNumber; set => _controlNumberNameDescription.DisplayNumber = value; }
        /// <summary>
        /// The setter clamps the value first, because DateTimePicker throws
        /// ArgumentOutOfRangeException for values outside MinDate and MaxDate.
        /// </summary>
        public DateTime MandateStart { get => _dateTimePickerSignature.Value; set => _dateTimePickerSignature.Value = CorrectDateIfNecessary(value); }
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                // The child controls are updated only when the value actually changes.
                if (_readOnly != value)
                {
                    _readOnly = value;
                    SetReadOnlyStateOnControls();
                }
            }
        }


        /// <summary>
        /// Only the number, name and description are cleared; the signature date keeps its value.
        /// </summary>
        public void Clear()
        {
            _controlNumberNameDescription.Clear();
        }
        public void Set(IInternalAccount mandate)
        {
            try
            {
                // Notifications are suppressed while the fields are filled, and the finally block
                // turns them back on even after the early return for null or an exception.
                _enableOnChanged = false;
                _current = mandate;
                if (mandate == null)
                {
                    Clear();
                    return;
                }
                MandateNumber = mandate.Number;
                MandateName = mandate.Name;
                MandateDescription = mandate.Description;
                // Uses the TermStart of mandate.GetLast() as the signature date, clamped by
                // MandateStart.
                MandateStart = mandate.GetLast().TermStart;
            }
            finally
            {
                _enableOnChanged = true;
            }
        }


        /// <summary>
        /// False only inside Set, so programmatic loads do not count as user edits.
        /// </summary>
        private bool _enableOnChanged = true;
        private void ControlNumberNameDescription_Changed(object sender, EventArgs e)
        {
            if (_enableOnChanged)
            {
                // With no current account, any edit counts as a change; otherwise it counts only
                // if some field differs from the loaded values.
                if (_current == null || _current.Number != _controlNumberNameDescription.DisplayNumber || _current.Name != _controlNumberNameDescription.DisplayName
                    || _current.Description != _controlNumberNameDescription.DisplayDescription)
                {
                    OnChanged();
                }
            }
        }
        /// <summary>
        /// Example: a date past MaxDate becomes MaxDate, and one before MinDate becomes MinDate.
        /// </summary>
        private DateTime CorrectDateIfNecessary(DateTime date)
        {
            if (date > _dateTimePickerSignature.MaxDate)
            {
                date = _dateTimePickerSignature.MaxDate;
            }
            else if (date < _dateTimePickerSignature.MinDate)
            {
                date = _dateTimePickerSignature.MinDate;
            }
            return date;
        }
        private void DateTimePickerSignature_ValueChanged(object sender, EventArgs e)
        {
            if (_enableOnChanged)
            {
                if (_current == null || _current.GetLast().TermStart != _dateTimePickerSignature.Value)
                {
                    OnChanged();
                }
            }
        }
        private void SetReadOnlyStateOnControls()
        {
            _controlNumberNameDescription.ReadOnly = _readOnly;
            _dateTimePickerSignature.Enabled = !_readOnly;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds a three-column grid with widths 112, 96 and fill. The number/name/description
        /// control spans the first three rows. The signature label and date picker sit in row 3.
        /// </summary>
        private void InitializeComponent()
        {
            _tableLayoutPanelContent = new TableLayoutPanel();
            _controlNumberNameDescription = new ControlNumberNameDescription();
            _dateTimePickerSignature = new DateTimePicker();
            _labelSignature = new Label();
            _tableLayoutPanelContent.SuspendLayout();
            this.SuspendLayout();
            //
            // _tableLayoutPanelContent
            //
            _tableLayoutPanelContent.ColumnCount = 3;
            _tableLayoutPanelContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 112F));
            _tableLayoutPanelContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 96F));
            _tableLayoutPanelContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _tableLayoutPanelContent.Controls.Add(_controlNumberNameDescription, 0, 0);
            _tableLayoutPanelContent.Controls.Add(_dateTimePickerSignature, 1, 3);
            _tableLayoutPanelContent.Controls.Add(_labelSignature, 0, 3);
            _tableLayoutPanelContent.Dock = DockStyle.Fill;
            _tableLayoutPanelContent.Location = new Point(0, 0);
            _tableLayoutPanelContent.Name = "_tableLayoutPanelContent";
            _tableLayoutPanelContent.RowCount = 5;
            _tableLayoutPanelContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            _tableLayoutPanelContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            _tableLayoutPanelContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            _tableLayoutPanelContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
            _tableLayoutPanelContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _tableLayoutPanelContent.Size = new Size(461, 179);
            _tableLayoutPanelContent.TabIndex = 0;
            //
            // _controlNumberNameDescription
            //
            _controlNumberNameDescription.AutoCreateMenuForContext = false;
            _controlNumberNameDescription.CaptionNumber = "&Nummer:";
            _tableLayoutPanelContent.SetColumnSpan(_controlNumberNameDescription, 3);
            _controlNumberNameDescription.ContextMain = null;
            _controlNumberNameDescription.DefaultContextMenuStrip = null;
            _controlNumberNameDescription.DescriptionMaxLength = 32767;
            _controlNumberNameDescription.Dock = DockStyle.Fill;
            _controlNumberNameDescription.LabelWidth = 112;
            _controlNumberNameDescription.Location = new Point(0, 0);
            _controlNumberNameDescription.Margin = new Padding(0);
            _controlNumberNameDescription.Name = "_controlNumberNameDescription";
            _tableLayoutPanelContent.SetRowSpan(_controlNumberNameDescription, 3);
            _controlNumberNameDescription.Size = new Size(461, 72);
            _controlNumberNameDescription.TabIndex = 0;
            _controlNumberNameDescription.UseEnterAsTab = false;
            //
            // _dateTimePickerSignature
            //
            _dateTimePickerSignature.Dock = DockStyle.Fill;
            _dateTimePickerSignature.Format = DateTimePickerFormat.Short;
            _dateTimePickerSignature.Location = new Point(112, 72);
            _dateTimePickerSignature.Margin = new Padding(0);
            _dateTimePickerSignature.Name = "_dateTimePickerSignature";
            _dateTimePickerSignature.Size = new Size(96, 20);
            _dateTimePickerSignature.TabIndex = 2;
            //
            // _labelSignature
            //
            _labelSignature.AutoEllipsis = true;
            _labelSignature.AutoSize = true;
            _labelSignature.Dock = DockStyle.Fill;
            _labelSignature.Location = new Point(0, 72);
            _labelSignature.Margin = new Padding(0, 0, 0, 4);
            _labelSignature.Name = "_labelSignature";
            _labelSignature.Size = new Size(112, 20);
            _labelSignature.TabIndex = 1;
            _labelSignature.Text = "Unterschrieben:";
            _labelSignature.TextAlign = ContentAlignment.MiddleLeft;
            //
            // ControlMandate
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(_tableLayoutPanelContent);
            this.LabelWidth = 112;
            this.Name = "ControlMandate";
            this.Size = new Size(461, 179);
            _tableLayoutPanelContent.ResumeLayout(false);
            _tableLayoutPanelContent.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
