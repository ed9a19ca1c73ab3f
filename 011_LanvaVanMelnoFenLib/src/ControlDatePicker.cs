using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Steuerelement für die Eingabe eines Datums auf der Basis von C1DateEdit.
    /// </summary>
    public class ControlDatePicker : UserControl
    {
        #region Fields (2)
        private IContainer components;
        private C1.Win.C1Input.C1DateEdit _c1DateEdit;
        #endregion Fields

        #region Constructors (1)
        /// <summary>
        /// Standardkonstruktor.
        /// </summary>
        public ControlDatePicker()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Delegates and Events (2)
        /// <summary>
        /// Ereignis, das ausgelöst wird, wenn der Wert des Steuerelements geändert wird.
        /// </summary>
        public event EventHandler Changed;
        /// <summary>
        /// Ereignis, das ausgelöst wird, wenn die Taste ENTER gedrückt wird.
        /// </summary>
        public event EventHandler EnterPressed;
        #endregion Delegates and Events

        #region Properties (7)
        /// <summary>
        /// Ruft das Datum ab oder legt es fest.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public DateTime? Date
        {
            // Reads the displayed text rather than the editor's Value and parses it with the
            // current culture. Anything that does not parse, such as the missing-value text or
            // half-typed input, gives null.
            get => DateTime.TryParse(_c1DateEdit.Text, out var temp) ? temp : (DateTime?)null;
            set
            {
                // Assigns only when the parsed date differs, so setting the same date twice does
                // not rewrite the editor. Null is applied through ValueIsDbNull, so the
                // missing-value text is shown.
                if (Date != value)
                    if (value == null)
                        _c1DateEdit.ValueIsDbNull = true;
                    else
                        _c1DateEdit.Value = value;
            }
        }
        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob das Steuerelement fokussiert ist.
        /// </summary>
        public bool Focused => _c1DateEdit.Focused;
        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob ein gültiges Datum eingegeben wurde.
        /// </summary>
        public bool IsDateValid => Date != null;
        /// <summary>
        /// Ruft das maximal zulässige Datum ab oder legt es fest.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public DateTime? MaxDate
        {
            // Relies on the single interval added in InitializeComponent, whose bounds both start
            // as null (no limit). A bound that is not a DateTime reads back as null.
            get => _c1DateEdit.PostValidation.Intervals[0].MaxValue as DateTime?;
            set => _c1DateEdit.PostValidation.Intervals[0].MaxValue = value;
        }
        /// <summary>
        /// Ruft das minimal zulässige Datum ab oder legt es fest.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public DateTime? MinDate
        {
            get => _c1DateEdit.PostValidation.Intervals[0].MinValue as DateTime?;
            set => _c1DateEdit.PostValidation.Intervals[0].MinValue = value;
        }         
        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob das Steuerelement schreibgeschützt ist, oder gibt diesen an.
        /// </summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get => _c1DateEdit.ReadOnly;
            set => _c1DateEdit.ReadOnly = value;
        }

        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob die Uhrzeit angezeigt wird.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowTime
        {
            // Only the display format is checked; the setter below keeps the edit format in step.
            get => _c1DateEdit.DisplayFormat.FormatType == C1.Win.C1Input.FormatTypeEnum.LongDateTime24HR;
            set
            {
                // Display and edit formats are always switched together, so the value looks the
                // same while editing and afterwards.
                if (value)
                {
                    _c1DateEdit.DisplayFormat.FormatType = C1.Win.C1Input.FormatTypeEnum.LongDateTime24HR;
                    _c1DateEdit.EditFormat.FormatType = C1.Win.C1Input.FormatTypeEnum.LongDateTime24HR;
                }
                else
                {
                    _c1DateEdit.DisplayFormat.FormatType = C1.Win.C1Input.FormatTypeEnum.LongDate;
                    _c1DateEdit.EditFormat.FormatType = C1.Win.C1Input.FormatTypeEnum.LongDate;
                }
            }
        }
        /// <summary>
        /// Ruft den Text ab, der angezeigt wird, wenn kein Wert zugewiesen wurde, bzw. legt diesen fest.
        /// </summary>
        public string TextNotAssigned
        {
            get => _c1DateEdit.DisplayFormat.NullText;
            set => _c1DateEdit.DisplayFormat.NullText = value;
        }
        #endregion Properties

        #region Methods (5)

        // Private Methods (5) 

        /// <summary>
        /// löst das Ereignis <see cref="ControlDatePicker.Changed"/> aus.
        /// </summary>
        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
        private void OnEnterPressed()
        {
            EnterPressed?.Invoke(this, EventArgs.Empty);
        }

        void C1DateEdit_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Marks Return as handled so the editor's own handling does not also react;
                // EnterPressed is raised instead.
                e.Handled = true;
                OnEnterPressed();
            }
        }
        /// <summary>
        /// Behandelt das Ereignis KeyPress.
        /// </summary>
        private void C1DateEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // '+' and '-' move the date by one day and do nothing when no valid date is entered.
            // AddDays throws past DateTime.MaxValue or before MinValue.
            if (e.KeyChar == '+')
            {
                if (Date != null)
                    Date = ((DateTime)Date).AddDays(1);
            }
            else
                if (e.KeyChar == '-')
                {
                    if (Date != null)
                        Date = ((DateTime)Date).AddDays(-1);
                }
        }
        /// <summary>
        /// Behandelt das Ereignis TextChanged.
        /// </summary>
        private void C1DateEdit_TextChanged(object sender, EventArgs e)
        {
            // Fires on every text change, including each keystroke of an unfinished entry, not
            // only when a valid date is set.
            OnChanged();
        }
        #endregion Methods

        #region Component Designer generated code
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
            this._c1DateEdit = new C1.Win.C1Input.C1DateEdit();
            ((System.ComponentModel.ISupportInitialize)(this._c1DateEdit)).BeginInit();
            this.SuspendLayout();
            this._c1DateEdit.Calendar.ClearText = "&Leer";
            this._c1DateEdit.Calendar.DayNameLength = 1;
            this._c1DateEdit.Calendar.TodayText = "&Heute";
            this._c1DateEdit.DisplayFormat.EmptyAsNull = false;
            this._c1DateEdit.DisplayFormat.FormatType = C1.Win.C1Input.FormatTypeEnum.LongDate;
            this._c1DateEdit.DisplayFormat.Inherit = ((C1.Win.C1Input.FormatInfoInheritFlags)(((C1.Win.C1Input.FormatInfoInheritFlags.CustomFormat | C1.Win.C1Input.FormatInfoInheritFlags.TrimStart)
                | C1.Win.C1Input.FormatInfoInheritFlags.TrimEnd)));
            this._c1DateEdit.DisplayFormat.NullText = "-- fehlt --";
            this._c1DateEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this._c1DateEdit.EditFormat.FormatType = C1.Win.C1Input.FormatTypeEnum.LongDate;
            this._c1DateEdit.EditFormat.Inherit = ((C1.Win.C1Input.FormatInfoInheritFlags)(((((C1.Win.C1Input.FormatInfoInheritFlags.CustomFormat | C1.Win.C1Input.FormatInfoInheritFlags.NullText)
                | C1.Win.C1Input.FormatInfoInheritFlags.EmptyAsNull)
                | C1.Win.C1Input.FormatInfoInheritFlags.TrimStart)
                | C1.Win.C1Input.FormatInfoInheritFlags.TrimEnd)));
            this._c1DateEdit.EmptyAsNull = true;
            this._c1DateEdit.ErrorInfo.ErrorMessage = "Das eingegebene Datum ist unzulässig.";
            this._c1DateEdit.ErrorInfo.ErrorMessageCaption = "Unzulässiges Datum";
            this._c1DateEdit.Location = new System.Drawing.Point(0, 0);
            this._c1DateEdit.Name = "_c1DateEdit";
            this._c1DateEdit.PostValidation.Intervals.AddRange(new C1.Win.C1Input.ValueInterval[] {
            new C1.Win.C1Input.ValueInterval(null, null, true, true)});
            this._c1DateEdit.Size = new System.Drawing.Size(87, 20);
            this._c1DateEdit.TabIndex = 14;
            this._c1DateEdit.Tag = null;
            this._c1DateEdit.VisibleButtons = C1.Win.C1Input.DropDownControlButtonFlags.DropDown;
            this._c1DateEdit.TextChanged += new System.EventHandler(this.C1DateEdit_TextChanged);
            this._c1DateEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.C1DateEdit_KeyDown);
            this._c1DateEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.C1DateEdit_KeyPress);
            this.Controls.Add(this._c1DateEdit);
            this.Name = "ControlDatePicker";
            this.Size = new System.Drawing.Size(87, 20);
            ((System.ComponentModel.ISupportInitialize)(this._c1DateEdit)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
