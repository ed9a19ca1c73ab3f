/*
 * Lets the user pick one report from a labeled combo box and passes the combo box's Changed event
 * on through OnChanged. Callers fill it with AddRange and read the choice as a 1-based number from
 * SelectedReport.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
  /// <summary>
  /// Control to chose a report.
  /// </summary>
  public class ControlReport : ControlStandard
  {
    private const int _NOT_SELECTED = -1;

    private System.ComponentModel.IContainer components;
    private TableLayoutPanel _tableLayoutPanelContent;
    private Label _labelSelection;
    private ComboBoxMelnoFen _comboBoxSelection;
    private bool _selectFirst = true;

    public ControlReport() : base()
    {
      InitializeComponent();

      // Any change of the combo box selection is forwarded, so subscribers of this control see
      // report switches.
      _comboBoxSelection.Changed += (a, b) => OnChanged();
    }

    /// <summary>
    ///1 base.
    /// -1 none selected.
    /// </summary>
    public int SelectedReport
    {
      get
      {
        // Maps the 0-based combo index to a 1-based report number: index 0 gives 1, index 2 gives
        // 3, and -1 gives -1.
        return (_comboBoxSelection.SelectedIndex > _NOT_SELECTED) ? (1 + _comboBoxSelection.SelectedIndex) : _NOT_SELECTED;
      }
    }

    /// <summary>
    /// Add a range of reports.
    /// </summary>
    /// <param name="reports">Array of reports to add.</param>
    public void AddRange(params string[] reports)
    {
      Condition.ArgumentIsNotNull(reports, nameof(reports));
      Condition.ArgumentsAreNotEmpty(reports, nameof(reports), string.Empty);

      foreach(var report in reports)
        _comboBoxSelection.Add(report, new string[] { report });

      // Only the first AddRange call selects the first entry. Later calls append items and keep
      // the current selection.
      if (_selectFirst)
      {
        _comboBoxSelection.SelectedIndex = 0;
        _selectFirst = false;
      }
    }

    protected override void Dispose(bool disposing) // Override dispose.
    {
      if (disposing
      &&  components != null)
        components.Dispose();

      base.Dispose(disposing);
    }

    /// <summary>
    /// The combo box starts at _NOT_SELECTED, so SelectedReport returns -1 until AddRange has run.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      _tableLayoutPanelContent = new TableLayoutPanel();
      _labelSelection = new Label();
      _comboBoxSelection = new ComboBoxMelnoFen();
      _tableLayoutPanelContent.SuspendLayout();
      SuspendLayout();
      //
      // _tableLayoutPanelContent
      //
      _tableLayoutPanelContent.ColumnCount = 2;
      _tableLayoutPanelContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 104F));
      _tableLayoutPanelContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      _tableLayoutPanelContent.Controls.Add(_labelSelection, 0, 0);
      _tableLayoutPanelContent.Controls.Add(_comboBoxSelection, 1, 0);
      _tableLayoutPanelContent.Dock = DockStyle.Fill;
      _tableLayoutPanelContent.Location = new Point(0, 0);
      _tableLayoutPanelContent.Name = "_tableLayoutPanelContent";
      _tableLayoutPanelContent.RowCount = 2;
      _tableLayoutPanelContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
      _tableLayoutPanelContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      _tableLayoutPanelContent.Size = new Size(499, 27);
      _tableLayoutPanelContent.TabIndex = 0;
      //
      // _labelSelection
      //
      _labelSelection.AutoSize = true;
      _labelSelection.Dock = DockStyle.Fill;
      _labelSelection.Location = new Point(0, 0);
      _labelSelection.Margin = new Padding(0);
      _labelSelection.Name = "_labelSelection";
      _labelSelection.Size = new Size(104, 24);
      _labelSelection.TabIndex = 1;
      _labelSelection.Text = "Druckvariante:";
      _labelSelection.TextAlign = ContentAlignment.MiddleLeft;
      //
      // _comboBoxSelection
      //
      _comboBoxSelection.Alignments = new C1.Win.C1List.AlignHorzEnum[] { C1.Win.C1List.AlignHorzEnum.Near };
      _comboBoxSelection.Captions = new string[] { "Druckvarianten" };
      _comboBoxSelection.DisplayLimit = 0;
      _comboBoxSelection.Dock = DockStyle.Fill;
      _comboBoxSelection.Location = new Point(104, 0);
      _comboBoxSelection.Margin = new Padding(0, 0, 3, 0);
      _comboBoxSelection.Name = "_comboBoxSelection";
      _comboBoxSelection.SelectedIndex = _NOT_SELECTED;
      _comboBoxSelection.Size = new Size(392, 24);
      _comboBoxSelection.TabIndex = 2;
      _comboBoxSelection.Widths = new int[] { 100 };
      //
      // ControlReport
      //
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(_tableLayoutPanelContent);
      Name = "ControlReport";
      Size = new Size(499, 27);
      _tableLayoutPanelContent.ResumeLayout(false);
      _tableLayoutPanelContent.PerformLayout();
      ResumeLayout(false);
    }
  }
}
