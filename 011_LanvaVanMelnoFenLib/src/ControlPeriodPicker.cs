/*
 * Lets the user pick a date range either by choosing a named preset from a drop-down list or by
 * typing a begin and an end date in two date pickers, keeping the two inputs in step. Choosing a
 * preset copies its dates into the pickers, and editing a picker reselects whichever preset has
 * exactly those dates, or clears the selection. The shared `_handleEvents` flag stops these
 * updates from triggering each other. Each handled user change ends with one `Changed` event, and
 * `DatePeriod` gives the current range as an object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ControlPeriodPicker : UserControl
    {
        public ControlPeriodPicker()
        {
            InitializeComponent();
        }

        public event EventHandler Changed;

        /// <summary>
        /// True selects the first preset if there is one, and false clears the selection. This acts
        /// only at the moment of assignment; presets added later are not selected automatically.
        /// </summary>
        public bool AutoSelect
        {
            get => this._autoSelect;
            set
            {
                this._autoSelect = value;
                if( value )
                {
                    if( this._comboBoxDatePeriods.Items.Count > 0 )
                    {
                        this._comboBoxDatePeriods.SelectedIndex = 0;
                    }
                }
                else if( this._comboBoxDatePeriods.SelectedIndex >= 0 )
                {
                    this._comboBoxDatePeriods.SelectedIndex = -1;
                }
            }
        }

        public DateTime? Begin
        {
            get => this._datePickerBegin.Date;
            set => this._datePickerBegin.Date = value;
        }

        [Browsable(false)]
        public DatePeriod DatePeriod
        {
            get
            {
                DatePeriod result = null;
                if( this._datePickerBegin.IsDateValid && this._datePickerEnd.IsDateValid )
                {
                    DateTime begin = this._datePickerBegin.Date.GetValueOrDefault();
                    DateTime end = this._datePickerEnd.Date.GetValueOrDefault();
                    if( begin <= end )
                    {
                        result = new DatePeriod( this._comboBoxDatePeriods.Text, begin, end );
                    }
                }
                return result;
            }
            set => this.SetDatePickers( value );
        }

        public DateTime? End
        {
            get => this._datePickerEnd.Date;
            set => this._datePickerEnd.Date = value;
        }

        [DefaultValue( 104 )]
        public int LabelWidth
        {
            get => ( int )this._tableLayoutPanel.ColumnStyles[ 0 ].Width;
            set => this._tableLayoutPanel.ColumnStyles[ 0 ].Width = value;
        }

        public override string Text
        {
            get => this._comboBoxDatePeriods.Text;
            // Selects the first preset whose `Name` equals the value, or clears the selection when
            // none matches. `Cast` throws if any item in the list is not a `DatePeriod`.
            set
            {
                int i = -1;
                foreach( var p in this._comboBoxDatePeriods.Items.Cast< DatePeriod >() )
                {
                    i++;
                    if( p.Name == value )
                    {
                        this._comboBoxDatePeriods.SelectedIndex = i;
                        return;
                    }
                }
                this._comboBoxDatePeriods.SelectedIndex = -1;
            }
        }

        private void OnChanged()
        {
            this.Changed?.Invoke( this, EventArgs.Empty );
        }

        private void _comboBoxDatePeriods_SelectedIndexChanged( object sender, EventArgs e )
        {
            // The flag is false while this control is pushing values into its own child controls.
            // Without this check, filling the pickers would run `UpdateSelectedPeriod` and
            // reselect in the drop-down, so `Changed` would fire more than once.
            if( !this._handleEvents )
            {
                return;
            }

            this._handleEvents = false;
            // When the selection is cleared, `GetSelectedDatePeriod` returns null and both pickers
            // are emptied.
            this.SetDatePickers( this.GetSelectedDatePeriod() );
            this._handleEvents = true;

            this.OnChanged();
        }

        private void _datePickerBegin_Changed( object sender, EventArgs e )
        {
            if( !this._handleEvents )
            {
                return;
            }

            this._handleEvents = false;
            // Only the drop-down is adjusted here; the picker dates the user entered stay as they
            // are.
            this.UpdateSelectedPeriod();
            this._handleEvents = true;

            this.OnChanged();
        }

        private void _datePickerBegin_KeyDown( object sender, KeyEventArgs e )
        {
            // Return moves focus from the begin date to the end date.
            if( e.KeyCode == Keys.Return)
            {
                this._datePickerEnd.Focus();
            }
        }

        private void _datePickerEnd_Changed( object sender, EventArgs e )
        {
            if( !this._handleEvents )
            {
                return;
            }

            this._handleEvents = false;
            this.UpdateSelectedPeriod();
            this._handleEvents = true;

            this.OnChanged();
        }

        private void _datePickerEnd_KeyDown( object sender, KeyEventArgs e )
        {
            if( e.KeyCode == Keys.Return )
            {
                var form = this.FindForm();
                if( form != null )
                {
                    // Moves forward to the next tab stop after this whole control, searching
                    // nested controls and wrapping around.
                    form.SelectNextControl( this, true, true, true, true );
                }
            }
        }

        /// <summary>
        /// Presets are appended in the order given. Duplicates are not checked, and nothing is
        /// selected even when `AutoSelect` is true.
        /// </summary>
        public void AddDatePeriods( params DatePeriod[] datePeriods )
        {
            foreach( var p in datePeriods )
            {
                this._comboBoxDatePeriods.Items.Add( p );
            }
        }

        public void RemoveDatePeriod( DatePeriod p ) => this._comboBoxDatePeriods.Items.Remove( p );

        public void RemoveDatePeriods( string name )
        {
            // Snapshots the items filtered on whether their name contains the given text. It then
            // clears the list and adds those items back, which also drops the current selection.
            var periods = this._comboBoxDatePeriods.Items.OfType< DatePeriod >().WhereNot( ( p ) => p.Name.Contains( name ) ).ToArray();
            this._comboBoxDatePeriods.Items.Clear();
            foreach( var p in periods )
            {
                this._comboBoxDatePeriods.Items.Add( p );
            }
        }

        public string ToShortPeriodString()
        {
            // `DatePeriod` builds a new object on each read, so this check and the return value
            // use separate instances.
            if( this.DatePeriod == null )
            {
                return string.Empty;
            }
            return this.DatePeriod.ToShortString();
        }

        private DatePeriod GetSelectedDatePeriod() => this._comboBoxDatePeriods.SelectedIndex >= 0 ? ( DatePeriod )this._comboBoxDatePeriods.SelectedItem : null;

        private void SetDatePickers( DatePeriod value )
        {
            if( value != null )
            {
                this._datePickerBegin.Date = value.Begin;
                this._datePickerEnd.Date = value.End;
            }
            else
            {
                this._datePickerBegin.Date = null;
                this._datePickerEnd.Date = null;
            }
        }

        private void UpdateSelectedPeriod()
        {
            // Searches only when both dates are valid. The first preset with exactly the same
            // begin and end wins; otherwise the selection is cleared.
            if( this._datePickerBegin.IsDateValid && this._datePickerEnd.IsDateValid )
            {
                foreach( var p in this._comboBoxDatePeriods.Items.Cast< DatePeriod >() )
                {
                    if( p.Begin == this._datePickerBegin.Date && p.End == this._datePickerEnd.Date )
                    {
                        this._comboBoxDatePeriods.SelectedItem = p;
                        return;
                    }
                }
            }
            this._comboBoxDatePeriods.SelectedIndex = -1;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this._comboBoxDatePeriods = new System.Windows.Forms.ComboBox();
            this._panelPeriods = new System.Windows.Forms.Panel();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._labelPeriod = new System.Windows.Forms.Label();
            this._labelTimespan = new System.Windows.Forms.Label();
            this._datePickerBegin = new ControlDatePicker();
            this._datePickerEnd = new ControlDatePicker();
            this._panelPeriods.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // _comboBoxDatePeriods
            //
            this._tableLayoutPanel.SetColumnSpan( this._comboBoxDatePeriods, 3 );
            this._comboBoxDatePeriods.DisplayMember = "Name";
            this._comboBoxDatePeriods.Dock = System.Windows.Forms.DockStyle.Fill;
            this._comboBoxDatePeriods.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._comboBoxDatePeriods.Location = new System.Drawing.Point( 104, 24 );
            this._comboBoxDatePeriods.Margin = new System.Windows.Forms.Padding( 0 );
            this._comboBoxDatePeriods.Name = "_comboBoxDatePeriods";
            this._comboBoxDatePeriods.Size = new System.Drawing.Size( 208, 21 );
            this._comboBoxDatePeriods.TabIndex = 5;
            this._comboBoxDatePeriods.SelectedIndexChanged += new System.EventHandler( this._comboBoxDatePeriods_SelectedIndexChanged );
            //
            // _panelPeriods
            //
            this._panelPeriods.AutoScroll = true;
            this._panelPeriods.Controls.Add( this._tableLayoutPanel );
            this._panelPeriods.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panelPeriods.Location = new System.Drawing.Point( 0, 0 );
            this._panelPeriods.Name = "_panelPeriods";
            this._panelPeriods.Size = new System.Drawing.Size( 316, 48 );
            this._panelPeriods.TabIndex = 15;
            //
            // _tableLayoutPanel
            //
            this._tableLayoutPanel.ColumnCount = 5;
            this._tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 104F ) );
            this._tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 100F ) );
            this._tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 8F ) );
            this._tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 100F ) );
            this._tableLayoutPanel.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
            this._tableLayoutPanel.Controls.Add( this._comboBoxDatePeriods, 1, 1 );
            this._tableLayoutPanel.Controls.Add( this._labelPeriod, 0, 1 );
            this._tableLayoutPanel.Controls.Add( this._labelTimespan, 0, 0 );
            this._tableLayoutPanel.Controls.Add( this._datePickerBegin, 1, 0 );
            this._tableLayoutPanel.Controls.Add( this._datePickerEnd, 3, 0 );
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point( 0, 0 );
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 3;
            this._tableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 24F ) );
            this._tableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Absolute, 24F ) );
            this._tableLayoutPanel.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
            this._tableLayoutPanel.Size = new System.Drawing.Size( 316, 48 );
            this._tableLayoutPanel.TabIndex = 1;
            //
            // _labelPeriod
            //
            this._labelPeriod.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelPeriod.Location = new System.Drawing.Point( 0, 24 );
            this._labelPeriod.Margin = new System.Windows.Forms.Padding( 0, 0, 0, 4 );
            this._labelPeriod.Name = "_labelPeriod";
            this._labelPeriod.Size = new System.Drawing.Size( 104, 20 );
            this._labelPeriod.TabIndex = 4;
            this._labelPeriod.Text = "Periode:";
            this._labelPeriod.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _labelTimespan
            //
            this._labelTimespan.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelTimespan.Location = new System.Drawing.Point( 0, 0 );
            this._labelTimespan.Margin = new System.Windows.Forms.Padding( 0, 0, 0, 4 );
            this._labelTimespan.Name = "_labelTimespan";
            this._labelTimespan.Size = new System.Drawing.Size( 104, 20 );
            this._labelTimespan.TabIndex = 1;
            this._labelTimespan.Text = "Zeitraum:";
            this._labelTimespan.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // _datePickerBegin
            //
            this._datePickerBegin.Dock = System.Windows.Forms.DockStyle.Fill;
            this._datePickerBegin.Location = new System.Drawing.Point( 104, 0 );
            this._datePickerBegin.Margin = new System.Windows.Forms.Padding( 0 );
            this._datePickerBegin.MaxDate = new DateTime( 9998, 12, 31 );
            this._datePickerBegin.MinDate = new DateTime( 1753, 1, 1 );
            this._datePickerBegin.Name = "_datePickerBegin";
            this._datePickerBegin.Size = new System.Drawing.Size( 100, 24 );
            this._datePickerBegin.TabIndex = 2;
            this._datePickerBegin.TextNotAssigned = "-- fehlt --";
            this._datePickerBegin.Changed += new System.EventHandler( this._datePickerBegin_Changed );
            this._datePickerBegin.KeyDown += new System.Windows.Forms.KeyEventHandler( this._datePickerBegin_KeyDown );
            //
            // _datePickerEnd
            //
            this._datePickerEnd.Dock = System.Windows.Forms.DockStyle.Fill;
            this._datePickerEnd.Location = new System.Drawing.Point( 212, 0 );
            this._datePickerEnd.Margin = new System.Windows.Forms.Padding( 0 );
            this._datePickerEnd.MaxDate = new DateTime( 9998, 12, 31 );
            this._datePickerEnd.MinDate = new DateTime( 1753, 1, 1 );
            this._datePickerEnd.Name = "_datePickerEnd";
            this._datePickerEnd.Size = new System.Drawing.Size( 100, 24 );
            this._datePickerEnd.TabIndex = 3;
            this._datePickerEnd.TextNotAssigned = "-- fehlt --";
            this._datePickerEnd.Changed += new System.EventHandler( this._datePickerEnd_Changed );
            this._datePickerEnd.KeyDown += new System.Windows.Forms.KeyEventHandler( this._datePickerEnd_KeyDown );
            //
            // ControlPeriodPicker
            //
            this.AutoScroll = true;
            this.Controls.Add( this._panelPeriods );
            this.Name = "ControlPeriodPicker";
            this.Size = new System.Drawing.Size( 316, 48 );
            this._panelPeriods.ResumeLayout( false );
            this._tableLayoutPanel.ResumeLayout( false );
            this.ResumeLayout( false );
        }
        private bool _autoSelect = true;
        /// <summary>
        /// Cleared around internal updates so that child-control events raised by this control are
        /// ignored.
        /// </summary>
        private bool _handleEvents = true;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ComboBox _comboBoxDatePeriods;
        private ControlDatePicker _datePickerBegin;
        private ControlDatePicker _datePickerEnd;
        private System.Windows.Forms.Label _labelPeriod;
        private System.Windows.Forms.Label _labelTimespan;
        private System.Windows.Forms.Panel _panelPeriods;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
    }
}
