/*
 * A WinForms tool strip with a single "Gruppierung" drop-down whose four menu entries each write a
 * Grouping value into a private view model. The Control property passes straight through to that
 * same view model, so the selected grouping and the grouping target are both kept there. Each
 * constructor builds the designer items first and then subscribes to the view model's
 * PropertyChanged event, where the handler filters for the Grouping property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using LanvaVan.Base.ReportExpenditure.Properties;

namespace LanvaVan.Base.ReportExpenditure {
   public class ToolStripGrouping : ToolStrip {
      /// <summary>
      /// Created by the field initializer, so it already exists before either constructor body runs
      /// and before InitializeViewModel subscribes to it.
      /// </summary>
      private readonly ViewModelToolStripGrouping _vm = new ViewModelToolStripGrouping();
      /// <summary>
      /// Dispose releases this only when it is not null.
      /// </summary>
      private IContainer? components;
      private ToolStripDropDownButton _dropDownButtonGrouping;
      private ToolStripMenuItem _menuItemGroupedStandard;
      private ToolStripMenuItem _menuItemAdditionalGroupedByMainAccount;
      private ToolStripMenuItem _menuItemGroupedStandardWithoutOpDetails;
      private ToolStripMenuItem _menuItemAdditionalGroupedByMainAccountWithoutOpDetails;

      public ToolStripGrouping () {
         InitializeComponent ();
         InitializeViewModel ();
         }

      /// <summary>
      /// Registering with the container lets the container dispose this strip along with its other
      /// components; it happens before the items are built.
      /// </summary>
      public ToolStripGrouping ( IContainer container ) {
         container.Add ( this );

         InitializeComponent ();
         InitializeViewModel ();
         }

      /// <summary>
      /// Gets or sets the Control instance for grouping.
      /// </summary>
      public IControlGrouping Control {
         // The strip keeps no copy of its own: reads and writes go to the view model.
         get => _vm.Control;
         set => _vm.Control = value;
         }

      #region Initialization

      /// <summary>
      /// Each constructor calls this exactly once, so the handler is attached once per instance.
      /// </summary>
      private void InitializeViewModel () {
         _vm.PropertyChanged += ViewModel_PropertyChanged;
         }
      #endregion Initialization

      #region Event handlers

      /// <summary>
      /// The four click handlers differ only in the enum value they assign; any reaction is left to
      /// the view model and its PropertyChanged event.
      /// </summary>
      private void MenuItemAdditionalGroupedByMainAccount_Click ( object sender, EventArgs e ) {
         _vm.Grouping = Grouping.AdditionalByMainAccount;
         }

      private void MenuItemAdditionalGroupedByMainAccountWithoutOpDetails_Click ( object sender, EventArgs e ) {
         _vm.Grouping = Grouping.AdditionalByMainAccountWithoutOpDetails;
         }


      private void MenuItemGroupedStandard_Click ( object sender, EventArgs e ) {
         _vm.Grouping = Grouping.Standard;
         }

      private void MenuItemGroupedStandardWithoutOpDetails_Click ( object sender, EventArgs e ) {
         _vm.Grouping = Grouping.StandardWithoutOpDetails;
         }

      /// <summary>
      /// nameof(_vm.Grouping) evaluates to "Grouping", so any other property change on the view
      /// model is ignored here.
      /// </summary>
      private void ViewModel_PropertyChanged ( object sender, PropertyChangedEventArgs e ) {
         if(e.PropertyName == nameof ( _vm.Grouping )) {
            }
         }

      [ExcludeFromCodeCoverage]
      protected override void Dispose ( bool disposing ) {
         // disposing is false when called from a finalizer, and in that case managed objects such
         // as the container must not be touched.
         if(disposing && (components is not null)){
            components.Dispose ();
            }

         // The base call comes last so the ToolStrip can release its items and handle after this
         // class's own resources are gone.
         base.Dispose ( disposing );
         }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      [ExcludeFromCodeCoverage]
      private void InitializeComponent () {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolStripGrouping));
            _dropDownButtonGrouping = new ToolStripDropDownButton ();
            _menuItemGroupedStandard = new ToolStripMenuItem ();
            _menuItemGroupedStandardWithoutOpDetails = new ToolStripMenuItem ();
            _menuItemAdditionalGroupedByMainAccount = new ToolStripMenuItem ();
            _menuItemAdditionalGroupedByMainAccountWithoutOpDetails = new ToolStripMenuItem ();
            // Layout stays suspended while the items are configured, so the strip is not laid out
            // again after each change.
            SuspendLayout ();
            // 
            // _dropDownButtonGrouping
            // 
            _dropDownButtonGrouping.DisplayStyle = ToolStripItemDisplayStyle.Text;
            // This array order sets the menu order: Standard, Standard without OP details, grouped
            // by main account, then its variant without OP details. It differs from the order of
            // the field declarations.
            _dropDownButtonGrouping.DropDownItems.AddRange(new ToolStripItem[] { _menuItemGroupedStandard, _menuItemGroupedStandardWithoutOpDetails, _menuItemAdditionalGroupedByMainAccount, _menuItemAdditionalGroupedByMainAccountWithoutOpDetails });
            // The image is loaded from the class's resources by key, but the Text display style
            // set above means only the caption is drawn.
            _dropDownButtonGrouping.Image = ((System.Drawing.Image)(resources.GetObject("_dropDownButtonGrouping.Image")));
            _dropDownButtonGrouping.ImageTransparentColor = System.Drawing.Color.Magenta;
            _dropDownButtonGrouping.Name = "_dropDownButtonGrouping";
            _dropDownButtonGrouping.Size = new System.Drawing.Size(87, 22);
            _dropDownButtonGrouping.Text = "Gruppierung";
            // 
            // _menuItemGroupedStandard
            // 
            _menuItemGroupedStandard.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _menuItemGroupedStandard.Name = "_menuItemGroupedStandard";
            _menuItemGroupedStandard.Size = new System.Drawing.Size(362, 22);
            _menuItemGroupedStandard.Text = "Standard";
            _menuItemGroupedStandard.Click += MenuItemGroupedStandard_Click;
            // 
            // _menuItemGroupedStandardWithoutOpDetails
            // 
            _menuItemGroupedStandardWithoutOpDetails.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _menuItemGroupedStandardWithoutOpDetails.Name = "_menuItemGroupedStandardWithoutOpDetails";
            _menuItemGroupedStandardWithoutOpDetails.Size = new System.Drawing.Size(362, 22);
            _menuItemGroupedStandardWithoutOpDetails.Text = "Standard ohne OP-Details";
            _menuItemGroupedStandardWithoutOpDetails.Click += MenuItemGroupedStandardWithoutOpDetails_Click;
            // 
            // _menuItemAdditionalGroupedByMainAccount
            // 
            _menuItemAdditionalGroupedByMainAccount.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _menuItemAdditionalGroupedByMainAccount.Name = "_menuItemAdditionalGroupedByMainAccount";
            _menuItemAdditionalGroupedByMainAccount.Size = new System.Drawing.Size(362, 22);
            _menuItemAdditionalGroupedByMainAccount.Text = "zusätzlich gruppiert nach Hauptkonto";
            _menuItemAdditionalGroupedByMainAccount.Click += MenuItemAdditionalGroupedByMainAccount_Click;
            // 
            // _menuItemAdditionalGroupedByMainAccountWithoutOpDetails
            // 
            _menuItemAdditionalGroupedByMainAccountWithoutOpDetails.DisplayStyle = ToolStripItemDisplayStyle.Text;
            _menuItemAdditionalGroupedByMainAccountWithoutOpDetails.Name = "_menuItemAdditionalGroupedByMainAccountWithoutOpDetails";
            _menuItemAdditionalGroupedByMainAccountWithoutOpDetails.Size = new System.Drawing.Size(362, 22);
            _menuItemAdditionalGroupedByMainAccountWithoutOpDetails.Text = "zusätzlich gruppiert nach Hauptkonto ohne OP-Details";
            _menuItemAdditionalGroupedByMainAccountWithoutOpDetails.Click += MenuItemAdditionalGroupedByMainAccountWithoutOpDetails_Click;
            // Only the drop-down button is placed on the strip itself; the four menu items reach
            // it through the button's DropDownItems.
            Items.AddRange(new ToolStripItem[] { _dropDownButtonGrouping });
            // Passing false resumes layout without forcing an immediate layout pass.
            ResumeLayout ( false );

            }

      #endregion Event handlers
      }
   }
