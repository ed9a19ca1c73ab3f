/*
 * Pairs a ComboBoxVisibleUniqueObject with two read-only text boxes that show the number and name
 * of the current selection. Item calls such as Add, Remove and Clear go straight to the inner
 * combo. When the combo reports Changed, the selection is sent through a private chain, _head → an
 * updater → _tail, and the _tail handlers write Number and Name into the text boxes. ReadOnly
 * switches between the combo and the number text box. Both sit at (0,0), so one takes the other's
 * place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace LanvaVan.MelnoFen.Lib
{
  public class ComboBoxVisibleUniqueObjectExtended : UserControl
  {

    #region Felder.

    private IContainer components;
    private ComboBoxVisibleUniqueObject _comboBox;
    private TextBox _textBoxName;
    private TextBox _textBoxVid;
    private ComponentDataChain _head;
    private ComponentDataChain _tail;

    private bool _readOnly;

    #endregion

    #region Konstruktoren

    public ComboBoxVisibleUniqueObjectExtended()
    {
      this.InitializeComponent();

      // Width is 200 after InitializeComponent, so the drop-down starts at 200.
      _comboBox.DropDownWidth = this.Width;

      _comboBox.AvailableItemsChanged += (object a, EventArgs b) => this.OnAvailableItemsChanged();
    }

    #endregion

    #region Methoden

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._comboBox = new ComboBoxVisibleUniqueObject();
      this._textBoxName = new System.Windows.Forms.TextBox();
      this._textBoxVid = new System.Windows.Forms.TextBox();
      this._head = new ComponentDataChain(this.components);
      this._tail = new ComponentDataChain(this.components);
      ComponentDataChainChangedObjectUpdate _updater = new ComponentDataChainChangedObjectUpdate(this.components);
      this.SuspendLayout();
      //
      //_comboBox
      //
      this._comboBox.Captions = new string[] { "Nummer", "Name" };
      this._comboBox.DropDownWidth = 96;
      this._comboBox.Location = new System.Drawing.Point(0, 0);
      this._comboBox.Name = "_comboBox";
      this._comboBox.SelectedIndex = -1;
      this._comboBox.Size = new System.Drawing.Size(96, 21);
      this._comboBox.TabIndex = 1;
      this._comboBox.Changed += new System.EventHandler(this._comboBox_Changed);
      this._comboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._comboBox_KeyDown);
      //
      //_textBoxName
      //
      this._textBoxName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this._textBoxName.BackColor = System.Drawing.SystemColors.Window;
      this._textBoxName.Location = new System.Drawing.Point(104, 0);
      this._textBoxName.MaxLength = 100;
      this._textBoxName.Name = "_textBoxName";
      this._textBoxName.ReadOnly = true;
      this._textBoxName.Size = new System.Drawing.Size(96, 20);
      this._textBoxName.TabIndex = 2;
      this._textBoxName.TabStop = false;
      this._textBoxName.Resize += new System.EventHandler(this._textBoxName_Resize);
      //
      //_textBoxVid
      //
      this._textBoxVid.BackColor = System.Drawing.SystemColors.Window;
      this._textBoxVid.Location = new System.Drawing.Point(0, 0);
      this._textBoxVid.MaxLength = 22;
      this._textBoxVid.Name = "_textBoxVid";
      this._textBoxVid.ReadOnly = true;
      this._textBoxVid.Size = new System.Drawing.Size(96, 20);
      this._textBoxVid.TabIndex = 2;
      this._textBoxVid.TabStop = false;
      //
      //_head
      //
      this._head.Next = _updater;
      //
      //_updater
      //
      _updater.Next = this._tail;
      //
      //_tail
      //
      this._tail.Next = null;
      this._tail.ToClear += new System.EventHandler(this._tail_Cleared);
      this._tail.ToUpdate += new ComponentDataChain.DataChainEventHandler(this._tail_Updated);
      this._tail.ToAdd += new ComponentDataChain.DataChainEventHandler(this._tail_Added);
      //
      //ComboBoxVisibleUniqueObjectExtended
      //
      this.Controls.Add(this._comboBox);
      this.Controls.Add(this._textBoxVid);
      this.Controls.Add(this._textBoxName);
      this.Name = "ComboBoxVisibleUniqueObjectExtended";
      this.Size = new System.Drawing.Size(200, 21);
      this.Resize += new System.EventHandler(this.ComboBoxVisibleUniqueObjectExtended_Resize);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    public void Add(INumberNameDescriptionObject visibleUniqueObject)
    {
      // No null check here, because the inner Add already rejects null.
      _comboBox.Add(visibleUniqueObject);
    }
    public void Add<T>(IEnumerable<T> enumerable) where T : class, INumberNameDescriptionObject
    {
      if (enumerable == null)
      {
        throw new ArgumentNullException();
      }

      _comboBox.Add<T>(enumerable);
    }

    public void Clear()
    {
      _comboBox.Clear();

      _textBoxName.Clear();
      _textBoxVid.Clear();
    }

    public void CloseCombo()
    {
      _comboBox.CloseCombo();
    }

    /// <exception cref="ArgumentNullException">obj == null.</exception>
    public bool Contains(INumberNameDescriptionObject obj)
    {
      // Checked here because the inner Contains passes obj on without checking it.
      if (obj == null)
      {
        throw new ArgumentNullException("obj");
      }

      return _comboBox.Contains(obj);
    }
 
    public List<T> CopyValues<T>(List<T> targetList) where T : class, INumberNameDescriptionObject
    {
      return _comboBox.CopyValues<T>(targetList);
    }

    public void OpenCombo()
    {
      _comboBox.OpenCombo();
    }

    public void Remove(INumberNameDescriptionObject obj)
    {
      _comboBox.Remove(obj);
    }


    private void UpdateReadOnly()
    {
      // Only the combo and the number box are switched. The name box keeps its own visibility,
      // which depends on its width.
      _comboBox.Visible = !_readOnly;
      _textBoxVid.Visible = _readOnly;
    }

    #endregion

    #region Eigenschaften

    [DefaultValue(true), Category("Behavior")]
    public bool AutoUpdate
    {
      get { return _comboBox.AutoUpdate; }
      set { _comboBox.AutoUpdate = value; }
    }

    private int _minDropDownWidth = 200;

    public int MinDropDownWidth
    {
      get
      {
        return _minDropDownWidth;
      }
      set
      {
        _minDropDownWidth = value;

        // If value is not wider than the control, nothing changes now. The new minimum takes
        // effect at the next Resize.
        if (value > Width)
        {
          _comboBox.DropDownWidth = value;
        }
      }
    }

    [Description("Legt fest, ob Daten nur angezeigt werden"), Category("Appearance"), DefaultValue(false)]
    public bool ReadOnly
    {
      get
      {
        return _readOnly;
      }
      set
      {
        _readOnly = value;

        UpdateReadOnly();
      }
    }

    /// <exception cref="ArgumentNullException">value == null.</exception>
    /// <exception cref="IndexOutOfRangeException">value wird nicht verwendet.</exception>
    [Browsable(false), DefaultValue(null)]
    public INumberNameDescriptionObject Selected
    {
      get 
      {
        return _comboBox.Selected;
      }
      set
      {
        _comboBox.Selected = value;
      }
    }

    /// <exception cref="IndexOutOfRangeException">value &lt; -1 oder &gt;(oder) &gt;= <see cref="Count"/>.</exception>
    public int SelectedIndex
    {
      get
      {
        return _comboBox.SelectedIndex;
      }
      set
      {
        _comboBox.SelectedIndex = value;
      }
    }

    #endregion

    #region Ereignisse

    public event EventHandler AvailableItemsChanged;

    public event EventHandler Changed;

    public event EventHandler SelectedChanged
    {
      add
      {
        // Handlers attach to the inner combo, so they get that control as the sender, not this
        // one.
        _comboBox.SelectedChanged += value;
      }
      remove
      {
        _comboBox.SelectedChanged -= value;
      }
    }

    private void OnAvailableItemsChanged()
    {
      AvailableItemsChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }

    private void _comboBox_Changed(object sender, EventArgs e)
    {
      // Clearing first empties the text boxes when nothing is selected. Otherwise the previous
      // object's values would stay.
      _head.Clear();
      if (_comboBox.Selected != null)
      {
        _head.Add(_comboBox.Selected);
      }

      // While the list is open, the text boxes still follow the highlighted item, but Changed is
      // raised only once the list is closed.
      if (!_comboBox.DroppedDown)
      {
        OnChanged();
      }
    }

    private void _comboBox_KeyDown(object sender, KeyEventArgs e)
    {
      OnKeyDown(e);
    }

    private void _tail_Added(object sender, DataChainEventArgs e)
    {
      INumberNameDescriptionObject visibleUniqueObject = (INumberNameDescriptionObject)e.Obj;
      
      _textBoxVid.Text = visibleUniqueObject.Number;
      _textBoxName.Text = visibleUniqueObject.Name;
    }

    private void _tail_Cleared(object sender, EventArgs e)
    {
      _textBoxVid.Clear();
      _textBoxName.Clear();
    }

    private void _tail_Updated(object sender, DataChainEventArgs e)
    {
      INumberNameDescriptionObject visibleUniqueObject = (INumberNameDescriptionObject)e.Obj;
      
      _textBoxVid.Text = visibleUniqueObject.Number;
      _textBoxName.Text = visibleUniqueObject.Name;
    }

    private void _textBoxName_Resize(object sender, EventArgs e)
    {
      // The name box is hidden when narrower than 50 px. A width of 40 hides it, and 50 shows it.
      _textBoxName.Visible = _textBoxName.Width >= 50;
    }

    private void ComboBoxVisibleUniqueObjectExtended_Resize(object sender, EventArgs e)
    {
      // Keeps the drop-down at least as wide as this control. With a minimum of 200, a width of
      // 150 gives 200 and a width of 300 gives 300.
      _comboBox.DropDownWidth = Math.Max(Width, _minDropDownWidth);
    }

    #endregion
  }
}
