/*
 * Shows objects with a number and a name in a two-column ComboBoxMelnoFen and keeps its item list
 * in step with calls made on this control. Add, Remove and Clear never touch the inner combo box
 * directly: they go into _head, and only the handlers on _tail change the combo's items.
 * Selection, text, editor calls and events are handed straight to or from _comboBox. The
 * AutoUpdate setting decides whether _deleter and _updater sit between _head and _tail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;

using C1.Win.C1FlexGrid;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Lib
{
  /// <summary>
  /// Wraps a ComboBoxMelnoFen with Number and Name columns. Items pass along a chain from _head
  /// through _deleter and _updater to _tail, and only the _tail handlers write to the inner combo
  /// box.
  /// </summary>
  public class ComboBoxVisibleUniqueObject : UserControl, IC1EmbeddedEditor, IEditor
  {

    #region Felder

    private IContainer components;
    private ComboBoxMelnoFen _comboBox;
    private ComponentDataChainChangedObjectUpdate _updater;
    private ComponentDataChainDeletedObjectFilter _deleter;
    private ComponentDataChain _tail;
    private ComponentDataChain _head;

    #endregion

    #region Konstruktoren

    public ComboBoxVisibleUniqueObject()
    {
      this.InitializeComponent();

      // Re-raises the inner combo's AvailableItemsChanged, so subscribers see this control as the
      // sender.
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

    /// <summary>
    /// Wires the chain as _head → _deleter → _updater → _tail. _tail has Next set to null, so it is
    /// the last link, and it is the only link given handlers here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this._comboBox = new ComboBoxMelnoFen();
      this._updater = new ComponentDataChainChangedObjectUpdate(this.components);
      this._tail = new ComponentDataChain(this.components);
      this._deleter = new ComponentDataChainDeletedObjectFilter(this.components);
      this._head = new ComponentDataChain(this.components);
      this.SuspendLayout();
      // 
      // _comboBox
      // 
      this._comboBox.Alignments = new C1.Win.C1List.AlignHorzEnum[] { C1.Win.C1List.AlignHorzEnum.Near, C1.Win.C1List.AlignHorzEnum.Near };
      this._comboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this._comboBox.Captions = new string[] { "Nummer", "Name" };
      this._comboBox.ColumnCount = 2;
      this._comboBox.DropDownWidth = 200;
      this._comboBox.Location = new System.Drawing.Point(0, 0);
      this._comboBox.Name = "_comboBox";
      this._comboBox.SelectedIndex = -1;
      this._comboBox.Size = new System.Drawing.Size(96, 21);
      this._comboBox.TabIndex = 0;
      this._comboBox.Widths = new int[] { 100, 100 };
      this._comboBox.Resize += new System.EventHandler(this._comboBox_Resize);
      this._comboBox.SelectedChanged += new System.EventHandler(this._comboBox_SelectedChanged);
      this._comboBox.Changed += new System.EventHandler(this._comboBox_Changed);
      this._comboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._comboBox_KeyDown);
      // 
      // _updater
      // 
      this._updater.Next = this._tail;
      // 
      // _tail
      // 
      this._tail.Next = null;
      this._tail.ToClear += new System.EventHandler(this._tail_ToClear);
      this._tail.ToRemove += new ComponentDataChain.DataChainEventHandler(this._tail_ToRemove);
      this._tail.ToAddRange += new ComponentDataChain.DataChainEventHandler(this._tail_ToAddRange);
      this._tail.ToAdd += new ComponentDataChain.DataChainEventHandler(this._tail_ToAdd);
      this._tail.ToUpdate += new ComponentDataChain.DataChainEventHandler(this._tail_ToUpdate);
      // 
      // _deleter
      // 
      this._deleter.Next = this._updater;
      // 
      // _head
      // 
      this._head.Next = this._deleter;
      // 
      // ComboBoxVisibleUniqueObject
      // 
      this.Controls.Add(this._comboBox);
      this.Name = "ComboBoxVisibleUniqueObject";
      this.Size = new System.Drawing.Size(96, 21);
      this.ResumeLayout(false);

    }

    
    /// <exception cref="ArgumentNullException">visibleUniqueObject is null.</exception>
    public void Add(INumberNameDescriptionObject visibleUniqueObject)
    {
      // Null is rejected here, before anything reaches the chain.
      if (visibleUniqueObject == null)
      {
        throw new ArgumentNullException();
      }

      _head.Add(visibleUniqueObject);
    }

    public void Add<T>(IEnumerable<T> enumerable) where T : class, INumberNameDescriptionObject
    {
      if (enumerable == null)
      {
        // Only the sequence itself is checked; its elements are not.
        throw new ArgumentNullException();
      }

      _head.Add(enumerable);
    }

    public string C1EditorFormat(object value, string mask)
    {
      return _comboBox.C1EditorFormat(value, mask);
    }

    public UITypeEditorEditStyle C1EditorGetStyle()
    {
      return _comboBox.C1EditorGetStyle();
    }

    public object C1EditorGetValue()
    {
      return _comboBox.C1EditorGetValue();
    }

    public void C1EditorInitialize(object value, IDictionary editorAttributes)
    {
      _comboBox.C1EditorInitialize(value, editorAttributes);
    }

    public bool C1EditorKeyDownFinishEdit(KeyEventArgs e)
    {
      return _comboBox.C1EditorKeyDownFinishEdit(e);
    }

    public void C1EditorUpdateBounds(Rectangle rc)
    {
      // Only the outer control is moved and sized. The inner combo is anchored to the top, left
      // and right edges, so it follows the width.
      Bounds = rc;
    }

    public bool C1EditorValueIsValid()
    {
      return _comboBox.C1EditorValueIsValid();
    }

    public void Clear()
    {
      _head.Clear();
    }

    public void CloseCombo()
    {
      _comboBox.CloseCombo();
    }

    public bool Contains(INumberNameDescriptionObject obj)
    {
      return _comboBox.Contains(obj);
    }

    public List<T> CopyValues<T>(List<T> targetList) where T : class, INumberNameDescriptionObject
    {
      // Appends to the caller's list rather than replacing its contents, and returns that same
      // list so calls can be chained.
      targetList.AddRange(_comboBox.GetValues<T>());
      return targetList;
    }

    public object GetValue()
    {
      return _comboBox.GetValue();
    }

    public IEnumerable<INumberNameDescriptionObject> GetValues()
    {
      return _comboBox.GetValues<INumberNameDescriptionObject>();
    }

    public void OpenCombo()
    {
      _comboBox.OpenCombo();
    }

    public void Remove(INumberNameDescriptionObject obj)
    {
      if (obj == null)
      {
        throw new ArgumentNullException();
      }

      _head.Remove(obj);
    }

    #endregion

    #region Eigenschaften

    [DefaultValue(true), Category("Behavior")]
    public bool AutoUpdate
    {
      // True only while _head links to _deleter.
      get { return _head.Next == _deleter; }
      // When false, _head links straight to _tail, so items skip _deleter and _updater.
      set { _head.Next = value ? _deleter : _tail; }
    }

    /// <exception cref="ArgumentException">value wird nicht verwendet.</exception>
    [DefaultValue(BorderStyle.Fixed3D)]
    public new BorderStyle BorderStyle
    {
      get
      {
        return _comboBox.BorderStyle;
      }
      set
      {
        _comboBox.BorderStyle = value;
        // A different border can change the combo's height, so this control takes on that height.
        Height = _comboBox.Height;
      }
    }

    /// <exception cref="ArgumentException">value.Length &lt; 2.</exception>
    [DefaultValue(new string[] { "Nummer","Name"})]
    public string[] Captions
    {
      get 
      {
        return _comboBox.Captions;
      }
      set 
      {
        // The combo shows two columns, so at least two captions are needed.
        if (value.Length < 2)
        {
          throw new ArgumentException();
        }
        _comboBox.Captions = value;
      }
    }

    [DefaultValue(200)]
    public int DropDownWidth
    {
      get
      {
        return _comboBox.DropDownWidth;
      }
      set
      {
        _comboBox.DropDownWidth = value;
      }
    }

    [DefaultValue(false)]
    public bool DroppedDown
    {
      get
      {
        return _comboBox.DroppedDown;
      }
      set
      {
        _comboBox.DroppedDown = value;
      }
    }

    /// <exception cref="ArgumentNullException">value == null.</exception>
    /// <exception cref="IndexOutOfRangeException">value wird nicht verwendet.</exception>
    [Browsable(false), DefaultValue(null)]
    public INumberNameDescriptionObject Selected
    {
      get 
      {
        // The `as` cast returns null when the selected item does not implement
        // INumberNameDescriptionObject.
        return _comboBox.Selected as INumberNameDescriptionObject;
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

    public override string Text
    {
      get
      {
        return _comboBox.Text;
      }
      set
      {
        _comboBox.Text = value;
      }
    }

    /// <exception cref="ArgumentException">value wird nicht verwendet.</exception>
    [DefaultValue(100), Category("Appearance")]
    public int WidthColumnName
    {
      get
      {
        return _comboBox.Widths[1];
      }
      set
      {
        // The whole Widths array is replaced, and the other column's current width is read back
        // in. From {100, 100}, setting this to 150 gives {100, 150}.
        _comboBox.Widths = new int[] { WidthColumnNumber, value };
      }
    }

    /// <exception cref="ArgumentException">value wird nicht verwendet.</exception>
    [DefaultValue(100), Category("Appearance")]
    public int WidthColumnNumber
    {
      get
      {
        return _comboBox.Widths[0];
      }
      set
      {
        // Does the same as the name column, but keeps the name width in place.
        _comboBox.Widths = new int[] { value, WidthColumnName };
      }
    }

    #endregion

    #region Ereignisse.
    
    public event EventHandler AvailableItemsChanged;

    public event EventHandler Changed;

    public event EventHandler SelectedChanged;

    private void OnAvailableItemsChanged()
    {
      AvailableItemsChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }

    private void OnSelectedChanged()
    {
      SelectedChanged?.Invoke(this, EventArgs.Empty);
    }

    private void _comboBox_Changed(object sender, EventArgs e)
    {
      OnChanged();
    }

    private void _comboBox_KeyDown(object sender, KeyEventArgs e)
    {
      // Raises KeyDown on this control, so handlers attached to the wrapper see keys typed in the
      // inner combo.
      OnKeyDown(e);
    }

    private void _comboBox_Resize(object sender, EventArgs e)
    {
      // Width here belongs to this control. The drop-down only grows and never shrinks: 200 with a
      // width of 250 becomes 250, and 300 with a width of 250 stays 300.
      DropDownWidth = Math.Max(DropDownWidth, Width);
    }

    private void _comboBox_SelectedChanged(object sender, EventArgs e)
    {
      OnSelectedChanged();
    }

    private void _tail_ToAdd(object sender, DataChainEventArgs e)
    {
      INumberNameDescriptionObject visibleUniqueObject = (INumberNameDescriptionObject)e.Obj;
      // The cell order is number, then name, matching the default captions.
      _comboBox.Add(visibleUniqueObject, new string[] { visibleUniqueObject.Number, visibleUniqueObject.Name});
    }

    private void _tail_ToAddRange(object sender, DataChainEventArgs e)
    {
      // BeginUpdate and EndUpdate wrap the whole batch, so the combo is refreshed once and not
      // once per item.
      _comboBox.BeginUpdate();
      // Elements that do not implement the interface are silently dropped. The rest are added in
      // the order OrderByNumber gives.
      foreach (INumberNameDescriptionObject visibleUniqueObject in e.Enumerable.OfType<INumberNameDescriptionObject>().OrderByNumber())
      {
        _comboBox.Add(visibleUniqueObject, new string[] { visibleUniqueObject.Number, visibleUniqueObject.Name });
      }
      _comboBox.EndUpdate();
    }

    private void _tail_ToClear(object sender, EventArgs e)
    {
      _comboBox.Clear();
    }

    private void _tail_ToRemove(object sender, DataChainEventArgs e)
    {
      _comboBox.Remove(e.Obj);
    }

    private void _tail_ToUpdate(object sender, DataChainEventArgs e)
    {
      INumberNameDescriptionObject visibleUniqueObject = (INumberNameDescriptionObject)e.Obj;
      // Replaces the shown cells of an item already in the combo with its current Number and Name.
      _comboBox.Update(visibleUniqueObject, new string[] { visibleUniqueObject.Number, visibleUniqueObject.Name });
    }

    #endregion
  }
}
