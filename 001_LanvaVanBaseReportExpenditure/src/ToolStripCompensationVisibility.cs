/*
 * Shows the three CompensationVisibility flags as three text buttons on a tool strip and routes
 * every change through a ViewModelToolStripCompensationVisibility. A click asks the view model to
 * switch its flag. The view model's PropertyChanged then makes UpdateButtons copy all three flags
 * back into the Checked states, so the buttons never set their own check. Control and Set also
 * write to the view model. InitializeComponent must run before InitializeViewModel, because the
 * first UpdateButtons reads the button fields.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace LanvaVan.Base.ReportExpenditure {
   /// <summary>
   /// A tool strip with three check buttons, one for each flag of the compensation visibility,
   /// kept in step with the view model.
   /// </summary>
   public class ToolStripCompensationVisibility : ToolStrip {
      /// <summary>
      /// Created in the field initializer, before either constructor body runs, so
      /// InitializeViewModel can subscribe to it at once.
      /// </summary>
      private readonly ViewModelToolStripCompensationVisibility _vm = new ViewModelToolStripCompensationVisibility();
      private IContainer? components;
      private ToolStripButton _buttonNotCleared;
      private ToolStripButton _buttonClearedInPeriod;
      private ToolStripButton _buttonClearedOffPeriod;

      public ToolStripCompensationVisibility () {
         InitializeComponent ();
         InitializeViewModel ();
         }

      public ToolStripCompensationVisibility ( IContainer container ) {
         // Adding the strip to the container lets the container dispose it together with its other
         // components.
         container.Add ( this );

         InitializeComponent ();
         InitializeViewModel ();
         }

      /// <summary>
      /// Gets or sets the Control whose compensation visibility is switched.
      /// </summary>
      public IControlCompensationVisibility Control {
         get => _vm.Control;
         set => _vm.Control = value;
         }

      /// <summary>
      /// Sets the visibility through the view model, so the buttons and the control follow.
      /// </summary>
      public void Set ( CompensationVisibility compensationVisibility ) {
         _vm.CompensationVisibility = compensationVisibility;
         }

      #region Initialization

      private void InitializeViewModel () {
         // The subscription comes before the first UpdateButtons. That call shows the view model's
         // starting state, which raises no change event.
         _vm.PropertyChanged += ViewModel_PropertyChanged;
         UpdateButtons ();
         }
      #endregion Initialization

      #region Event handlers

      /// <summary>
      /// None of the click handlers touches a button; the check marks change only when the view
      /// model reports a change.
      /// </summary>
      private void ButtonClearedInPeriod_Click ( object sender, EventArgs e ) {
         _vm.SwitchClearedInPeriod ();
         }

      private void ButtonClearedOffPeriod_Click ( object sender, EventArgs e ) {
         _vm.SwitchClearedOffPeriod ();
         }

      private void ButtonNotCleared_Click ( object sender, EventArgs e ) {
         _vm.SwitchNotCleared ();
         }

      /// <summary>
      /// The property name is ignored, so any change refreshes all three buttons.
      /// </summary>
      private void ViewModel_PropertyChanged ( object sender, PropertyChangedEventArgs e ) {
         UpdateButtons ();
         }

      private void UpdateButtons () {
         _buttonNotCleared.Checked = _vm.NotCleared;
         _buttonClearedInPeriod.Checked = _vm.ClearedInPeriod;
         _buttonClearedOffPeriod.Checked = _vm.ClearedOffPeriod;
         }

      [ExcludeFromCodeCoverage]
      protected override void Dispose ( bool disposing ) {
         // components is disposed only when called from Dispose(); with disposing false only the
         // base runs.
         if(disposing && (components is not null)){
            components.Dispose ();
            }

         base.Dispose ( disposing );
         }

      [ExcludeFromCodeCoverage]
      private void InitializeComponent () {
            _buttonNotCleared = new ToolStripButton ();
            _buttonClearedInPeriod = new ToolStripButton ();
            _buttonClearedOffPeriod = new ToolStripButton ();
            // Layout is suspended while the three buttons are built and added. It is resumed with
            // false, so no layout is forced at that point.
            SuspendLayout ();
            // 
            // _buttonNotCleared
            // 
            _buttonNotCleared.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _buttonNotCleared.Name = "_buttonNotCleared";
            _buttonNotCleared.Size = new System.Drawing.Size(103, 22);
            _buttonNotCleared.Text = "nicht ausgeglichen";
            _buttonNotCleared.Click += ButtonNotCleared_Click;
            // 
            // _buttonClearedInPeriod
            // 
            _buttonClearedInPeriod.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _buttonClearedInPeriod.Name = "_buttonClearedInPeriod";
            _buttonClearedInPeriod.Size = new System.Drawing.Size(122, 22);
            _buttonClearedInPeriod.Text = "im Zeitraum ausgeglichen";
            _buttonClearedInPeriod.Click += ButtonClearedInPeriod_Click;
            // 
            // _buttonClearedOffPeriod
            // 
            _buttonClearedOffPeriod.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _buttonClearedOffPeriod.Name = "_buttonClearedOffPeriod";
            _buttonClearedOffPeriod.Size = new System.Drawing.Size(154, 22);
            _buttonClearedOffPeriod.Text = "außerhalb ausgeglichen";
            _buttonClearedOffPeriod.Click += ButtonClearedOffPeriod_Click;
            // The array order sets the left-to-right order of the buttons: not cleared, cleared in
            // period, cleared off period.
            Items.AddRange(new ToolStripItem[] { _buttonNotCleared, _buttonClearedInPeriod, _buttonClearedOffPeriod });
            ResumeLayout ( false );

            }

      #endregion Event handlers
      }
   }
