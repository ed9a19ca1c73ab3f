/*
 * A WinForms user control for editing a number, a name, a description and, optionally, tags, laid
 * out in a table panel. The constructor runs InitializeComponent first, because the child-control
 * fields stay null until it has created them; only then does it wire the handlers. Every edit in a
 * child control goes through OnPropertyChanged, tagged with the name of the matching Display
 * property, and then on to OnChanged. Set fills the fields from an INumberNameDescriptionObject
 * and Clear empties them. DemandEditTags leaves the actual tag editing to the host.
 */
using System;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Interfaces;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
  public class ControlNumberNameDescription : ControlStandard, IControlDisplayTags
  {
    #region Private members

    /// <summary>
    /// Width of column index 1, the number column. SetColumnWidthColumn2 uses it once or twice.
    /// </summary>
    private const int _COLUMN_2_DEFAULT_WIDTH = 96;
    private bool _allowTags;

    #endregion Private members

    #region Events

    /// <summary>
    /// Raised only by the edit-tags button. The tags box is read-only, so a subscriber supplies new
    /// tags by setting DisplayTags.
    /// </summary>
    public event EventHandler DemandEditTags;

    #endregion Events
    
    #region Constructor

    public ControlNumberNameDescription()
    {
      InitializeComponent();

      // Hides the tags row from the start. The setter also changes the table layout, not just the
      // field.
      AllowTags = false;
      _textBoxTags.ReadOnly = true;

      // The lambdas drop the sender and event arguments and report the public property name
      // instead, so listeners see "DisplayName" and not a text box event.
      _controlNumber.Changed += (a, b) => OnPropertyChanged("DisplayNumber");
      _textBoxName.TextChanged += (a, b) => OnPropertyChanged("DisplayName");
      _textBoxDescription.TextChanged += (a, b) => OnPropertyChanged("DisplayDescription");
      _textBoxTags.TextChanged += (a, b) => OnPropertyChanged("DisplayTags");

      // The tags box gets no Enter-as-Tab handling; only these three editors do.
      _controlNumber.KeyDown += TextBoxX_KeyDown;
      _textBoxName.KeyDown += TextBoxX_KeyDown;
      _textBoxDescription.KeyDown += TextBoxX_KeyDown;

      _buttonEditTags.Click += ButtonEditTags_Click;

      // Only name and description get the clipboard rewrite on mouse down.
      _textBoxName.MouseDown += TextBoxSingleLine_MouseDown;
      _textBoxDescription.MouseDown += TextBoxSingleLine_MouseDown;
    }

    #endregion

    #region Properties

    [System.ComponentModel.Category("Behavior")]
    [System.ComponentModel.DefaultValue(false)]
    public bool AllowTags
    {
      get => _allowTags;
      set
      {
        _allowTags = value;
        _textBoxTags.Visible = value;
        _tableLayoutPanel.SetRowVisible(_textBoxTags, value, 24);
      }
    }

    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DefaultValue("Nummer")]
    public string CaptionNumber
    {
      get { return _labelNumber.Text; }
      set { _labelNumber.Text = value; }
    }

    [System.ComponentModel.DefaultValue(200)]
    public int DescriptionMaxLength
    {
      get { return _textBoxDescription.MaxLength; }
      set { _textBoxDescription.MaxLength = value; }
    }

    public string DescriptionTagsIncluded
    {
      get
      {
        // Example: with AllowTags true, description "Pump" and tags " a b ", the result is "Pump",
        // then TagToken, then TagTokenSeparator, then "a b". With AllowTags false, or blank tags,
        // only the trimmed description is returned.
        return (AllowTags && !DisplayTags.IsNullOrWhiteSpace())
                 ? DisplayDescription + Resources.TagToken + Resources.TagTokenSeparator + _textBoxTags.Text.Trim()
                 : DisplayDescription;
      }
    }

    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DefaultValue("")]
    public string DisplayDescription
    {
      get { return _textBoxDescription.Text.Trim(); }
      set { _textBoxDescription.Text = value; }
    }

    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DefaultValue("")]
    public string DisplayName
    {
      get { return _textBoxName.Text.Trim(); }
      set { _textBoxName.Text = value; }
    }

    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DefaultValue("")]
    public string DisplayNumber
    {
      // Unlike name and description, the number is returned without trimming.
      get { return _controlNumber.Value; }
      set { _controlNumber.Value = value; }
    }

    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DefaultValue("")]
    public string DisplayTags
    {
      get { return _textBoxTags.Text; }
      set { _textBoxTags.Text = value; }
    }

    /// <summary>
    /// Write-only. It overwrites the NumberExtension label, so 42 shows as "   Id: 42" and replaces
    /// any earlier extension text.
    /// </summary>
    public int Id
    {
      set
      {
        _labelNumberExtension.Text = "   Id: " + value.ToString();
      }
    }

    public bool IsNumberAssigned
    {
      get { return !string.IsNullOrWhiteSpace(DisplayNumber); }
    }

    [System.ComponentModel.Category("Behavior")]
    [System.ComponentModel.DefaultValue(false)]
    public bool MultilineDescription
    {
      get { return _textBoxDescription.Multiline; }
      set { _textBoxDescription.Multiline = value; }
    }

    [System.ComponentModel.DefaultValue("")]
    public string NumberExtension
    {
      get { return _labelNumberExtension.Text; }
      set { _labelNumberExtension.Text = value; }
    }

    [System.ComponentModel.DefaultValue(22)]
    public int NumberMaxLength
    {
      get { return _controlNumber.MaxLength; }
      set
      {
        _controlNumber.MaxLength = value;
        // Each new length re-sizes the number column.
        SetColumnWidthColumn2();
      }
    }

    [System.ComponentModel.DefaultValue(false)]
    public virtual bool ReadOnly
    {
      get { return _textBoxName.ReadOnly; }
      set
      {
        _controlNumber.ReadOnly = value;
        _textBoxName.ReadOnly = value;
        _textBoxDescription.ReadOnly = value;
        // The button follows the number's read-only flag, read back just after it was set, so
        // editing tags is disabled whenever the control is read-only.
        _buttonEditTags.Enabled = !_controlNumber.ReadOnly;
      }
    }

    [System.ComponentModel.Category("Behavior")]
    public bool UseEnterAsTab { get; set; }

    #endregion

    #region Methods

    public void Clear()
    {
      _controlNumber.Clear();
      _textBoxName.Clear();
      _textBoxDescription.Clear();
      _textBoxTags.Clear();
    }

    public bool IsSufficient()
    {
      // The non-short-circuit & tests both values. The result is true only when number and name
      // are both non-blank.
      return (!string.IsNullOrWhiteSpace(DisplayNumber) &
              !string.IsNullOrWhiteSpace(DisplayName));
    }

    /// <summary>
    /// Tags are left unchanged. Id, and so the extension label, is updated only when obj also
    /// implements IIdObject; otherwise the label keeps its old text.
    /// </summary>
    public void Set(INumberNameDescriptionObject obj)
    {
      Condition.ArgumentIsNotNull(obj, nameof(obj));

      DisplayNumber = obj.Number;
      DisplayName = obj.Name;
      DisplayDescription = obj.Description;
      
      if (obj is IIdObject o)
      {
        Id = o.Id;
      }
    }

    public void SetNumberOfLinesTextboxDescription(int numberOfRows)
    {
      _textBoxDescription.Multiline = numberOfRows > 1;
      int row = _tableLayoutPanel.GetRow(_textBoxDescription);
      // Multiplies the current height, so calls add up: a 24-high row becomes 72 after 3, then 144
      // after 2. A value of 1 leaves the row as it is and 0 collapses it.
      _tableLayoutPanel.RowStyles[row].Height = (_tableLayoutPanel.RowStyles[row].Height * numberOfRows);
    }

    #endregion Methods

    #region Handlers

    /// <summary>
    /// Every property notification raised here also triggers OnChanged, after the base
    /// notification.
    /// </summary>
    protected override void OnPropertyChanged(string property)
    {
      base.OnPropertyChanged(property);

      OnChanged();
    }

    private void ButtonEditTags_Click(object sender, EventArgs e)
    {
      OnDemandEditTags();
    }

    private void OnDemandEditTags()
    {
      DemandEditTags?.Invoke(this, EventArgs.Empty);
    }

    private void SetColumnWidthColumn2()
    {
      // MaxLength 22 gives 96, 32 gives 192, and any other value falls back to 96.
      if (_controlNumber.MaxLength == 22)
      {
        _tableLayoutPanel.ColumnStyles[1].Width = _COLUMN_2_DEFAULT_WIDTH;
        return;
      }

      if (_controlNumber.MaxLength == 32)
      {
        _tableLayoutPanel.ColumnStyles[1].Width = _COLUMN_2_DEFAULT_WIDTH * 2;
        return;
      }

      _tableLayoutPanel.ColumnStyles[1].Width = _COLUMN_2_DEFAULT_WIDTH;
    }

    private void TextBoxSingleLine_MouseDown(object sender, MouseEventArgs e)
    {
      // Multiline boxes keep line breaks, so the clipboard is left alone for them.
      if (((TextBox)sender).Multiline)
      {
        return;
      }

      try
      {
        // Rewrites the system clipboard itself, with line feeds replaced by spaces, so that a
        // later paste into a single-line box stays on one line. The text stays changed for other
        // applications.
        if (Clipboard.ContainsText())
        {
          string str = Clipboard.GetText();
          string newStr = str.ReplaceLineFeeds(" ");

          Clipboard.SetText(newStr);
        }
      }
      catch
      {
        //Nothing
      }
    }

    private void TextBoxX_KeyDown(object sender, KeyEventArgs e)
    {
      if ((e.KeyCode == Keys.Enter) && UseEnterAsTab)
      {
        // Enter moves forward through the form's focus order only when UseEnterAsTab is on;
        // otherwise the key passes through unchanged.
        SelectNextControlOnForm((Control)sender, true);
      }
    }

    #endregion Handlers

    #region Component Designer generated code

    private System.ComponentModel.IContainer components;
    private ControlNumber _controlNumber;
    private TextBox _textBoxDescription;
    private Label _labelDescription;
    private TextBox _textBoxName;
    private Label _labelName;
    private Label _labelNumber;
    private TableLayoutPanel _tableLayoutPanel;
    private Label _labelNumberExtension;
    private TextBox _textBoxTags;
    private Label _labelTags;
    private Button _buttonEditTags;

    protected override void Dispose(bool disposing)
    {
      // Disposes the designer container before the base control.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlNumberNameDescription));
      this._textBoxDescription = new TextBox();
      this._labelDescription = new Label();
      this._textBoxName = new TextBox();
      this._labelName = new Label();
      this._labelNumber = new Label();
      this._tableLayoutPanel = new TableLayoutPanel();
      this._buttonEditTags = new Button();
      this._textBoxTags = new TextBox();
      this._labelTags = new Label();
      this._controlNumber = new ControlNumber();
      this._labelNumberExtension = new Label();
      this._tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // _textBoxDescription
      // 
      this._tableLayoutPanel.SetColumnSpan(this._textBoxDescription, 3);
      resources.ApplyResources(this._textBoxDescription, "_textBoxDescription");
      this._textBoxDescription.Name = "_textBoxDescription";
      // 
      // _labelDescription
      // 
      resources.ApplyResources(this._labelDescription, "_labelDescription");
      this._labelDescription.Name = "_labelDescription";
      // 
      // _textBoxName
      // 
      this._textBoxName.BackColor = System.Drawing.SystemColors.Window;
      this._tableLayoutPanel.SetColumnSpan(this._textBoxName, 3);
      resources.ApplyResources(this._textBoxName, "_textBoxName");
      this._textBoxName.Name = "_textBoxName";
      // 
      // _labelName
      // 
      resources.ApplyResources(this._labelName, "_labelName");
      this._labelName.Name = "_labelName";
      // 
      // _labelNumber
      // 
      resources.ApplyResources(this._labelNumber, "_labelNumber");
      this._labelNumber.Name = "_labelNumber";
      // 
      // _tableLayoutPanel
      // 
      resources.ApplyResources(this._tableLayoutPanel, "_tableLayoutPanel");
      this._tableLayoutPanel.Controls.Add(this._buttonEditTags, 3, 3);
      this._tableLayoutPanel.Controls.Add(this._textBoxTags, 1, 3);
      this._tableLayoutPanel.Controls.Add(this._labelTags, 0, 3);
      this._tableLayoutPanel.Controls.Add(this._labelNumber, 0, 0);
      this._tableLayoutPanel.Controls.Add(this._textBoxDescription, 1, 2);
      this._tableLayoutPanel.Controls.Add(this._controlNumber, 1, 0);
      this._tableLayoutPanel.Controls.Add(this._textBoxName, 1, 1);
      this._tableLayoutPanel.Controls.Add(this._labelName, 0, 1);
      this._tableLayoutPanel.Controls.Add(this._labelDescription, 0, 2);
      this._tableLayoutPanel.Controls.Add(this._labelNumberExtension, 2, 0);
      this._tableLayoutPanel.Name = "_tableLayoutPanel";
      // 
      // _buttonEditTags
      // 
      resources.ApplyResources(this._buttonEditTags, "_buttonEditTags");
      this._buttonEditTags.Name = "_buttonEditTags";
      this._buttonEditTags.UseVisualStyleBackColor = true;
      // 
      // _textBoxTags
      // 
      this._textBoxTags.BackColor = System.Drawing.SystemColors.Window;
      this._tableLayoutPanel.SetColumnSpan(this._textBoxTags, 2);
      resources.ApplyResources(this._textBoxTags, "_textBoxTags");
      this._textBoxTags.Name = "_textBoxTags";
      // 
      // _labelTags
      // 
      resources.ApplyResources(this._labelTags, "_labelTags");
      this._labelTags.Name = "_labelTags";
      // 
      // _controlNumber
      // 
      resources.ApplyResources(this._controlNumber, "_controlNumber");
      this._controlNumber.Name = "_controlNumber";
      this._controlNumber.Prefix = "";
      this._controlNumber.ReadOnly = false;
      this._controlNumber.SelectionLength = 0;
      this._controlNumber.SelectionStart = 0;
      this._controlNumber.Value = "";
      // 
      // _labelNumberExtension
      // 
      resources.ApplyResources(this._labelNumberExtension, "_labelNumberExtension");
      this._tableLayoutPanel.SetColumnSpan(this._labelNumberExtension, 2);
      this._labelNumberExtension.Name = "_labelNumberExtension";
      // 
      // ControlNumberNameDescription
      // 
      this.AutoCreateMenuForContext = false;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this._tableLayoutPanel);
      this.Name = "ControlNumberNameDescription";
      this._tableLayoutPanel.ResumeLayout(false);
      this._tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion Component Designer generated code

  }
}
