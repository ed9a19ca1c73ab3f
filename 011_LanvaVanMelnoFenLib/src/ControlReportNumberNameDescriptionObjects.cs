/*
 * Shows a list of number/name/description objects above a strip holding Export and Print buttons.
 * The control neither prints nor exports itself: a button click only raises DemandExport or
 * DemandPrint for the host to handle. Add, Clear, SetBackColor and AllowSort pass straight through
 * to the inner list control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
  /// <summary>
  /// Control without selection.
  /// </summary>
  public class ControlReportNumberNameDescriptionObjects : ControlStandard
  {
    private System.ComponentModel.IContainer components;
    private Panel _panelContent;
    private ControlListNumberNameDescriptionObject _controlList;
    private FlowLayoutPanel _flowLayoutPanel;
    private Button _buttonExport;
    private Button _buttonPrint;

    public ControlReportNumberNameDescriptionObjects() : base()
    {
      InitializeComponent();

      // Clicks are turned into the public demand events, so the host decides what printing or
      // exporting means.
      _buttonPrint.Click += (a, b) => OnDemandPrint();
      _buttonExport.Click += (a, b) => OoDemandExport();
    }

    /// <summary>
    /// Event demand export.
    /// </summary>
    public event EventHandler DemandExport;

    /// <summary>
    /// Event demand print.
    /// </summary>
    public event EventHandler DemandPrint;

    /// <summary>
    /// Export is allowed.
    /// Default: true.
    /// </summary>
    public bool AllowExport
    {
      // Disabling the button also stops DemandExport, since the event is raised only by its click.
      get => _buttonExport.Enabled;
      set => _buttonExport.Enabled = value;
    }

    /// <summary>
    /// Print is allowed.
    /// Default: true.
    /// </summary>
    public bool AllowPrint
    {
      get => _buttonPrint.Enabled;
      set => _buttonPrint.Enabled = value;
    }

    /// <summary>
    /// Sorting.
    /// Default: false
    /// </summary>
    public bool AllowSort
    {
      get => _controlList.AllowSort;
      set => _controlList.AllowSort = value;
    }

    /// <summary>
    /// Add a range of objects
    /// </summary>
    /// <param name="objs">Array of objects to add.</param>
    public void Add(params INumberNameDescriptionObject[] objs)
    {
      Condition.ArgumentIsNotNull(objs, nameof(objs));

      // The whole array goes to the list in one call, and only the array itself is checked for
      // null.
      _controlList.AddRange(objs);
    }

    /// <summary>
    /// Clear all.
    /// </summary>
    public void Clear()
    {
      _controlList.Clear();
    }

    /// <summary>
    /// Sets back color or objs to color.
    /// </summary>
    /// <param name="objs">Enumeration of objects</param>
    /// <param name="color">Back color to set.</param>
    public void SetBackColor(IEnumerable<INumberNameDescriptionObject> objs, System.Drawing.Color color)
    {
      _controlList.SetBackColor(objs, color);
    }

    /// <summary>
    /// OnDemand: Raise event if handled.
    /// </summary>
    private void OnDemandPrint()
    {
      // With no subscriber, a click does nothing.
      DemandPrint?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// OnDemand: Raise event if handled.
    /// </summary>
    private void OoDemandExport()
    {
      DemandExport?.Invoke(this, EventArgs.Empty);
    }

    protected override void Dispose(bool disposing) // Override dispose.
    {
      if (disposing
      &&  components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// The button strip flows right to left, so Export, added first, sits at the right edge with
    /// Print beside it. The list is added before the Top-docked strip, so it docks last and fills
    /// the space below it.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      _panelContent = new Panel();
      _controlList = new ControlListNumberNameDescriptionObject();
      _flowLayoutPanel = new FlowLayoutPanel();
      _buttonExport = new Button();
      _buttonPrint = new Button();
      _panelContent.SuspendLayout();
      _flowLayoutPanel.SuspendLayout();
      SuspendLayout();
      //
      // _panelContent
      //
      _panelContent.Controls.Add(_controlList);
      _panelContent.Controls.Add(_flowLayoutPanel);
      _panelContent.Dock = DockStyle.Fill;
      _panelContent.Location = new System.Drawing.Point(0, 0);
      _panelContent.Name = "_panelContent";
      _panelContent.Padding = new Padding(4);
      _panelContent.Size = new System.Drawing.Size(855, 544);
      _panelContent.TabIndex = 0;
      //
      // _controlList
      //
      _controlList.CaptionName = "Nummer";
      _controlList.CaptionVid = "Id";
      _controlList.CheckBoxes = false;
      _controlList.ColumnAlignments = new HorizontalAlignment[]
      {
        HorizontalAlignment.Left,
        HorizontalAlignment.Left,
        HorizontalAlignment.Left,
        HorizontalAlignment.Left
      };
      _controlList.ColumnCaptions = new string[] { "Id", "Nummer", "Name", "Beschreibung" };
      _controlList.ColumnCount = 4;
      _controlList.ColumnFormats = new string[] { "id", "number", "name", "description" };
      _controlList.ColumnNames = new string[] { "id", "number", "name", "description" };
      _controlList.ColumnWidths = new int[] { 80, 136, 360, 360 };
      _controlList.ContextMain = null;
      _controlList.DefaultContextMenuStrip = null;
      _controlList.Dock = DockStyle.Fill;
      _controlList.ImageList = null;
      _controlList.Location = new System.Drawing.Point(4, 33);
      _controlList.Name = "_controlList";
      _controlList.Padding = new Padding(0, 4, 0, 4);
      _controlList.Selected = null;
      _controlList.Size = new System.Drawing.Size(847, 507);
      _controlList.TabIndex = 3;
      //
      // _flowLayoutPanel
      //
      _flowLayoutPanel.Controls.Add(_buttonExport);
      _flowLayoutPanel.Controls.Add(_buttonPrint);
      _flowLayoutPanel.Dock = DockStyle.Top;
      _flowLayoutPanel.FlowDirection = FlowDirection.RightToLeft;
      _flowLayoutPanel.Location = new System.Drawing.Point(4, 4);
      _flowLayoutPanel.Name = "_flowLayoutPanel";
      _flowLayoutPanel.Size = new System.Drawing.Size(847, 29);
      _flowLayoutPanel.TabIndex = 2;
      //
      // _buttonExport
      //
      _buttonExport.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      _buttonExport.FlatStyle = FlatStyle.System;
      _buttonExport.Location = new System.Drawing.Point(748, 3);
      _buttonExport.Name = "_buttonExport";
      _buttonExport.Size = new System.Drawing.Size(96, 24);
      _buttonExport.TabIndex = 7;
      _buttonExport.Text = "Exportieren";
      //
      // _buttonPrint
      //
      _buttonPrint.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      _buttonPrint.FlatStyle = FlatStyle.System;
      _buttonPrint.Location = new System.Drawing.Point(646, 3);
      _buttonPrint.Name = "_buttonPrint";
      _buttonPrint.Size = new System.Drawing.Size(96, 24);
      _buttonPrint.TabIndex = 6;
      _buttonPrint.Text = "Drucken";
      //
      // ControlReportNumberNameDescriptionObjects
      //
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(_panelContent);
      Name = "ControlReportNumberNameDescriptionObjects";
      Size = new System.Drawing.Size(855, 544);
      _panelContent.ResumeLayout(false);
      _flowLayoutPanel.ResumeLayout(false);
      ResumeLayout(false);
    }
  }
}
