/*
 * A multi-column drop-down editor built on a C1Combo, which can also be embedded in a C1FlexGrid.
 * Items are kept as objects in parallel with ItemProxy wrappers, and every Add, Remove, Update or
 * Clear enters a chain: _head, then the search filter, then the paging book, then _tail. The _tail
 * handlers add, remove or rewrite combo rows and _shownProxies together, so a combo row index maps
 * directly to a shown proxy, and Selected depends on that mapping. Typing auto-completes on the
 * first column, F3 filters by substring, and PageUp/PageDown move between pages. While _locked is
 * set, the control changes its own rows, text and selection without raising Changed or
 * SelectedChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using C1.Win.C1List;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Implements the grid's embedded-editor calls and IEditor on top of the combo. A read-only
    /// TextBox takes the combo's place when ReadOnly is set.
    /// </summary>
    public class ComboBoxMelnoFen : UserControl, IC1EmbeddedEditor, IEditor
    {
        #region Fields

        /// <summary>
        /// Passed to the chain components' constructors. Dispose disposes it only when disposing is
        /// true.
        /// </summary>
        private IContainer components;
        private C1Combo _comboBox;
        private TextBox _textBox;

	    /// <summary>
	    /// _allObjects and _allProxies are parallel lists: the same index holds an object and its
	    /// proxy. GetProxy relies on this, so both lists must always be changed together.
	    /// </summary>
	    private readonly List<object> _allObjects = new List<object>();
	    private readonly List<ItemProxy> _allProxies = new List<ItemProxy>();
	    /// <summary>
	    /// Holds the proxies that passed the filter and the current page, in combo row order. The
	    /// _tail handlers keep it in step with the combo's rows.
	    /// </summary>
	    private readonly List<ItemProxy> _shownProxies = new List<ItemProxy>();
        /// <summary>
        /// The chain runs _head → _predicateFilter → _book → _tail, as wired in
        /// InitializeComponent.
        /// </summary>
        private ComponentDataChainPredicateFilter _predicateFilter;
        private ComponentDataChainBook _book;
        private ComponentDataChain _tail;
        private ComponentDataChain _head;
        /// <summary>
        /// Set as the combo's AddItemSeparator in the constructor, replacing the designer's ';'.
        /// GetItemText joins column texts with it, so a ';' inside a text stays within one column.
        /// </summary>
        private const char _DELIMITER = (char)8;
        /// <summary>
        /// Character code of Enter, compared against KeyPress characters.
        /// </summary>
        private const int _KEY_CHAR_ENTER = 13;
        /// <summary>
        /// The designer's caption height, kept so UpdateInfo can restore it after hiding the
        /// caption with height 0.
        /// </summary>
        private readonly int _captionHeight;
        private int _dropDownWidth;
        /// <summary>
        /// Set when F4 is pressed while the list is closed. The next BeforeOpen reads it, cancels
        /// that one open and resets it.
        /// </summary>
        private bool _f4Pressed;
        /// <summary>
        /// The selection last reported. SelChange and TextChanged compare against it so a selection
        /// change is reported only once.
        /// </summary>
        private object _lastSelected;
        /// <summary>
        /// While true, Changed and SelectedChanged are suppressed, and TextChanged does no
        /// auto-completion. Use SetLock to save and restore it.
        /// </summary>
        private bool _locked;
        private bool _readOnly;
        /// <summary>
        /// True between BeginUpdate and EndUpdate. UpdateInfo does nothing while it is set.
        /// </summary>
        private bool _updating;
        #endregion

        #region Constructors

        public ComboBoxMelnoFen()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which sets the separator to ';'.
            _comboBox.AddItemSeparator = _DELIMITER;
            // Captured here, before any UpdateInfo call can set the caption height to 0.
            _captionHeight = _comboBox.CaptionHeight;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the combo, the hidden read-only text box and the four chain links. Both child
        /// controls fill the whole control, and ReadOnly decides which one is visible.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(ComboBoxMelnoFen));
            _comboBox = new C1Combo();
            _textBox = new TextBox();
            _predicateFilter = new ComponentDataChainPredicateFilter(components);
            _book = new ComponentDataChainBook(components);
            _tail = new ComponentDataChain(components);
            _head = new ComponentDataChain(components);
            ((ISupportInitialize)_comboBox).BeginInit();
            SuspendLayout();
            // 
            // _comboBox
            // 
            _comboBox.AddItemSeparator = ';';
            _comboBox.AllowColMove = false;
            _comboBox.AllowSort = false;
            _comboBox.AutoCompletion = true;
            _comboBox.Caption = "";
            _comboBox.CaptionHeight = 17;
            _comboBox.CharacterCasing = CharacterCasing.Normal;
            _comboBox.ColumnCaptionHeight = 17;
            _comboBox.ColumnFooterHeight = 17;
            _comboBox.ColumnWidth = 100;
            _comboBox.DataMode = C1.Win.C1List.DataModeEnum.AddItem;
            _comboBox.DeadAreaBackColor = Color.Empty;
            _comboBox.Dock = DockStyle.Fill;
            _comboBox.DropdownPosition = C1.Win.C1List.DropdownPositionEnum.RightDown;
            _comboBox.EditorBackColor = SystemColors.Window;
            _comboBox.EditorFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            _comboBox.EditorForeColor = SystemColors.WindowText;
            _comboBox.ExtendRightColumn = true;
            _comboBox.Images.Add(((Image)(resources.GetObject("_comboBox.Images"))));
            _comboBox.ItemHeight = 15;
            _comboBox.Location = new Point(0, 0);
            _comboBox.MatchEntryTimeout = ((long)(2000));
            _comboBox.MaxDropDownItems = ((short)(20));
            _comboBox.MaxLength = 0;
            _comboBox.MouseCursor = Cursors.Default;
            _comboBox.Name = "_comboBox";
            _comboBox.RowDivider.Style = C1.Win.C1List.LineStyleEnum.None;
            _comboBox.RowSubDividerColor = Color.DarkGray;
            _comboBox.RowTracking = false;
            _comboBox.Size = new Size(198, 21);
            _comboBox.TabIndex = 1;
            _comboBox.ColFootClick += new C1.Win.C1List.ColEventHandler(_comboBox_ColFootClick);
            _comboBox.SelChange += new CancelEventHandler(_comboBox_SelChange);
            _comboBox.BeforeOpen += new CancelEventHandler(_comboBox_BeforeOpen);
            _comboBox.Close += new C1.Win.C1List.CloseEventHandler(_comboBox_Close);
            _comboBox.SizeChanged += new EventHandler(_comboBox_SizeChanged);
            _comboBox.TextChanged += new EventHandler(_comboBox_TextChanged);
            _comboBox.KeyDown += new KeyEventHandler(_comboBox_KeyDown);
            _comboBox.KeyPress += new KeyPressEventHandler(_comboBox_KeyPress);
            _comboBox.PropBag = resources.GetString("_comboBox.PropBag");
            // 
            // _textBox
            // 
            _textBox.BackColor = SystemColors.Window;
            _textBox.Dock = DockStyle.Fill;
            _textBox.Location = new Point(0, 0);
            _textBox.Name = "_textBox";
            _textBox.ReadOnly = true;
            _textBox.Size = new Size(198, 20);
            _textBox.TabIndex = 2;
            _textBox.Visible = false;
            // 
            // _predicateFilter
            // 
            _predicateFilter.Next = _book;
            _predicateFilter.Predicate = null;
            // 
            // _book
            // 
            _book.Next = _tail;
            _book.PageViewMode = ComponentDataChainBook.ViewMode.AllPages;
            _book.PageCountChanged += new EventHandler(_book_PageCountChanged);
            // 
            // _tail
            // 
            _tail.Next = null;
            _tail.ToAdd += new ComponentDataChain.DataChainEventHandler(_tail_ToAdd);
            _tail.ToAddRange += new ComponentDataChain.DataChainEventHandler(_tail_ToAddRange);
            _tail.ToClear += new EventHandler(_tail_ToClear);
            _tail.ToRemove += new ComponentDataChain.DataChainEventHandler(_tail_ToRemove);
            _tail.ToUpdate += new ComponentDataChain.DataChainEventHandler(_tail_ToUpdate);
            // 
            // _head
            // 
            _head.Next = _predicateFilter;
            // 
            // ComboBoxMelnoFen
            // 
            Controls.Add(_comboBox);
            Controls.Add(_textBox);
            Name = "ComboBoxMelnoFen";
            Size = new Size(198, 21);
            ((ISupportInitialize)_comboBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region IC1EmbeddedEditor Members

        public string C1EditorFormat(object value, string mask)
        {
            return null;
        }

        public UITypeEditorEditStyle C1EditorGetStyle()
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Falls back to the typed text when nothing is selected, so free text still reaches the
        /// grid.
        /// </summary>
        public object C1EditorGetValue()
        {
            return Selected ?? (object)Text;
        }

        /// <summary>
        /// Sets the text only when there is no selection and value is a string, so an existing
        /// selection is kept. editorAttributes must hold a Color under "BackColor", because the
        /// cast unboxes it.
        /// </summary>
        public void C1EditorInitialize(object value, IDictionary editorAttributes)
        {
            if (Selected == null && value is string)
                Text = (string)value;

            _comboBox.EditorBackColor = (Color)editorAttributes[@"BackColor"];
        }

        /// <summary>
        /// Return, Escape, Tab and F4 end editing. Return first tries AutoSelect and ignores its
        /// result.
        /// </summary>
        public bool C1EditorKeyDownFinishEdit(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    AutoSelect();
                    return true;
                case Keys.Escape:
                    return true;
                case Keys.Tab:
                    return true;
                case Keys.F4:
                    return true;
                default:
                    return false;
            }
        }

        public void C1EditorUpdateBounds(Rectangle rc)
        {
            Bounds = rc;
        }

        public bool C1EditorValueIsValid()
        {
            return true;
        }

        #endregion

        #region IEditor Members

        /// <summary>
        /// Unlike C1EditorGetValue, this gives null rather than the text when nothing is selected.
        /// </summary>
        public object GetValue()
        {
            return Selected;
        }

        #endregion

        /// <summary>
        /// Raised by Add, SetValues, Clear and Remove after the item lists change.
        /// </summary>
        public event EventHandler AvailableItemsChanged;

        private void OnAvailableItemsChanged()
        {
            if (AvailableItemsChanged != null)
                AvailableItemsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when Enter is pressed and AutoSelect finds nothing to select.
        /// </summary>
        public event EventHandler AutoSelectFailed;
        public event EventHandler Changed;
        public event EventHandler SelectedChanged;

        #region Public Properties

        /// <summary>
        /// Reads and writes split 0's display columns. The setter adds columns when given more
        /// values than ColumnCount, but never removes any.
        /// </summary>
        public AlignHorzEnum[] Alignments
        {
            get
            {
                var alignments = new AlignHorzEnum[ColumnCount];
                for (var i = 0; i < ColumnCount; i++)
                    alignments[i] = _comboBox.Splits[0].DisplayColumns[i].Style.HorizontalAlignment;
                return alignments;
            }
            set
            {
                if (ColumnCount < value.Length)
                    ColumnCount = value.Length;
                for (var i = 0; i < value.Length; i++)
                    _comboBox.Splits[0].DisplayColumns[i].Style.HorizontalAlignment = value[i];
            }
        }

        /// <summary>
        /// The control's height follows the combo's height after a border change.
        /// </summary>
        [DefaultValue(BorderStyle.Fixed3D)]
        public BorderStyle BorderStyle
        {
            get { return _comboBox.BorderStyle; }
            set
            {
                _comboBox.BorderStyle = value;
                Height = _comboBox.Height;
            }
        }

        /// <summary>
        /// As with Alignments, the setter can add columns but not remove them.
        /// </summary>
        public string[] Captions
        {
            get
            {
                var captions = new string[ColumnCount];
                for (var i = 0; i < ColumnCount; i++)
                    captions[i] = _comboBox.Columns[i].Caption;
                return captions;
            }
            set
            {
                if (ColumnCount < value.Length)
                    ColumnCount = value.Length;
                for (var i = 0; i < value.Length; i++)
                    _comboBox.Columns[i].Caption = value[i];
            }
        }

        /// <summary>
        /// Columns are added or removed at the end until the count matches; for example, going from
        /// 1 to 3 adds two columns, each with footer "...". AddItemCols is kept equal to the count
        /// so AddItem splits each row into that many columns.
        /// </summary>
        [DefaultValue(1)]
        public int ColumnCount
        {
            get { return _comboBox.Columns.Count; }
            set
            {
                if (value == ColumnCount)
                    return;
                if (value > ColumnCount) {
                    while (value > ColumnCount) {
                        var c = new C1DataColumn ();
                        c.FooterText = "...";
                        _comboBox.Columns.Add (c);
                    }
                } else {
                    while (value < ColumnCount)
                        _comboBox.Columns.RemoveAt (ColumnCount - 1);
                }
                _comboBox.AddItemCols = value;
            }
        }

        /// <summary>
        /// A value of 0 or less shows all pages, and the getter then returns 0. For example, 50
        /// selects single-page mode with a page size of 50.
        /// </summary>
        [DefaultValue(100)]
        public int DisplayLimit
        {
            get
            {
                return _book.PageViewMode != ComponentDataChainBook.ViewMode.AllPages
                    ? _book.PageSize
                    : 0;
            }
            set
            {
                if (value <= 0)
                {
                    _book.PageViewMode = ComponentDataChainBook.ViewMode.AllPages;
                    return;
                }
                _book.PageViewMode = ComponentDataChainBook.ViewMode.SinglePage;
                _book.PageSize = value;
            }
        }

        /// <summary>
        /// Arrange uses the combo's own width when this is 0 or less.
        /// </summary>
        [DefaultValue(0)]
        public int DropDownWidth
        {
            get { return _dropDownWidth; }
            set
            {
                _dropDownWidth = value;
                Arrange();
            }
        }

        [DefaultValue(false)]
        public bool DroppedDown
        {
            get { return _comboBox.DroppedDown; }
            set
            {
                if (value)
                    _comboBox.OpenCombo();
                else
                    _comboBox.CloseCombo();
            }
        }

        [DefaultValue(0)]
        public int MaxLength
        {
            get { return _comboBox.MaxLength; }
            set
            {
                if (value == MaxLength)
                    return;
                _comboBox.MaxLength = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Swaps which child is visible and tabbable. The text box's text is copied from the combo
        /// in the TextChanged handler.
        /// </summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                if (value == ReadOnly)
                    return;
                _readOnly = value;
                _comboBox.Visible = !_readOnly;
                _comboBox.TabStop = !_readOnly;
                _textBox.Visible = _readOnly;
                _textBox.TabStop = _readOnly;
                OnChanged();
            }
        }

        [DefaultValue((string) null)]
        public object Selected
        {
            // Maps the combo's row index through _shownProxies. The value is null for no row (-1)
            // or an index past the shown rows.
            get {
                var index = _comboBox.SelectedIndex;
                return index >= 0 && index < _shownProxies.Count
                    ? _shownProxies[index].Value
                    : null;
            }
            // Throws if the object was never added. The `==` comparison here is by reference.
            set {
                if (value != null && !Contains(value))
                    throw new ArgumentException("! Contains");
                if (value == Selected)
                    return;
                // Clearing the row selection raises nothing here directly.
                if (value == null) {
                    _comboBox.SelectedIndex = -1;
                    return;
                }
                var noSelection = Selected == null;
                var noText = string.IsNullOrEmpty(Text);
                var proxy = GetProxy(value);
                // An item hidden by the search filter can only be shown once the filter is
                // removed.
                if (!_shownProxies.Contains(proxy))
                    _predicateFilter.Predicate = null;
                // Moves the book to the page holding the item, so its row is among the shown
                // proxies before the index is set.
                _book.PageIndex = _book.GetPageIndex(GetProxy(value));
                _comboBox.SelectedIndex = proxy != null ? _shownProxies.IndexOf(proxy) : -1;
                var noTextNew = string.IsNullOrEmpty(Text);
                // This setter raises the events itself only when there was no selection and the
                // text was empty both before and after, and no lock is held. Otherwise it raises
                // nothing itself.
                if (!noSelection || !noText || !noTextNew || _locked)
                    return;
                OnSelectedChanged();
                OnChanged();
            }
        }

        /// <summary>
        /// Indexes into all added objects, not into the visible rows. For example, if a filter
        /// shows 2 of 10 items and row 0 holds the seventh object, this returns 6.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                var item = Selected;
                return item == null ? -1 : _allObjects.IndexOf(item);
            }
            set
            {
                // Negative values clear the selection. Values of Count or more throw.
                if (value >= _allObjects.Count)
                    throw new ArgumentOutOfRangeException();
                Selected = value < 0 ? null : _allObjects[value];
            }
        }

        public override string Text
        {
            get { return _comboBox.Text; }
            set { _comboBox.Text = value; }
        }

        public int[] Widths
        {
            get
            {
                var widths = new int[ColumnCount];
                for (var i = 0; i < ColumnCount; i++)
                    widths[i] = _comboBox.Splits[0].DisplayColumns[i].Width;
                return widths;
            }
            set
            {
                if (ColumnCount < value.Length)
                    ColumnCount = value.Length;
                for (var i = 0; i < value.Length; i++)
                    _comboBox.Splits[0].DisplayColumns[i].Width = value[i];
            }
        }

        #endregion

        #region Private Event Handlers

        private void OnAutoSelectFailed()
        {
            if (AutoSelectFailed != null)
                AutoSelectFailed(this, EventArgs.Empty);
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        private void OnSelectedChanged()
        {
            if (SelectedChanged != null)
                SelectedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the caption's page count current.
        /// </summary>
        private void _book_PageCountChanged(object sender, EventArgs e)
        {
            UpdateInfo();
        }

        /// <summary>
        /// Cancels exactly one open after F4 was pressed while the list was closed. The flag is
        /// cleared on every open attempt.
        /// </summary>
        private void _comboBox_BeforeOpen(object sender, CancelEventArgs e)
        {
            e.Cancel = _f4Pressed;
            _f4Pressed = false;
        }

        private void _comboBox_Close(object sender, EventArgs e)
        {
            if (!_locked)
                OnChanged();
        }

        /// <summary>
        /// The footer reads "Alle..." when pages are shown, and clicking it switches to all pages.
        /// </summary>
        private void _comboBox_ColFootClick(object sender, ColEventArgs e)
        {
            ShowAll();
        }

        /// <summary>
        /// KeyData includes modifiers, so F3 and Ctrl+F3 are different cases; Ctrl+F3 narrows the
        /// current filter. Keys left unhandled are passed on through OnKeyDown so the control's own
        /// KeyDown subscribers see them.
        /// </summary>
        private void _comboBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Escape:
                    if (_comboBox.DroppedDown)
                    {
                        _comboBox.CloseCombo();
                        e.Handled = true;
                    }
                    break;
                case Keys.F2:
                    if (_comboBox.DroppedDown)
                        _comboBox.CloseCombo();
                    else
                        _comboBox.OpenCombo();
                    e.Handled = true;
                    break;
                case Keys.F3 | Keys.Control:
                    Search(_comboBox.Text, true);
                    break;
                case Keys.F3:
                    Search(_comboBox.Text, false);
                    break;
                case Keys.F4:
                    if (_comboBox.DroppedDown)
                    {
                        _comboBox.CloseCombo();
                        e.Handled = true;
                    }
                    else
                        _f4Pressed = true;
                    break;
                case Keys.A | Keys.Control:
                    ShowAll();
                    e.Handled = true;
                    break;
                case Keys.Next:
                    NextPage();
                    e.Handled = true;
                    break;
                case Keys.Prior:
                    PreviousPage();
                    e.Handled = true;
                    break;
            }
            if (!e.Handled)
                OnKeyDown(e);
        }

        /// <summary>
        /// Only Enter is handled. It is marked handled so the combo does not act on it as well.
        /// </summary>
        private void _comboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar != _KEY_CHAR_ENTER)
                return;
            e.Handled = true;
            if (!AutoSelect())
                OnAutoSelectFailed();
        }

        /// <summary>
        /// Updates _lastSelected even while locked, so a change made under lock is not reported
        /// later.
        /// </summary>
        private void _comboBox_SelChange(object sender, CancelEventArgs e)
        {
            if (_lastSelected == Selected)
                return;
            _lastSelected = Selected;
            if (_locked)
                return;
            OnSelectedChanged();
            OnChanged();
        }

        private void _comboBox_SizeChanged(object sender, EventArgs e)
        {
            Arrange();
        }

        /// <summary>
        /// Auto-completes from the first column. Example: with items "Berlin" and "Bern", typing
        /// "Ber" with nothing selected picks "Berlin" (the first match in add order).
        /// SelectionStart 3 and SelectionLength Text.Length−3 then highlight the untyped rest of
        /// whatever text the combo now shows. StartsWith is case-sensitive.
        /// </summary>
        private void _comboBox_TextChanged(object sender, EventArgs e)
        {
            if (_locked)
                return;
            var text = Text;
            var selected = Selected;
            // No new match is searched while the current selection's first text still starts with
            // the typed text.
            if (!string.IsNullOrEmpty(text) && (selected == null || !GetProxy(selected).Texts.First().StartsWith(text)))
            {
                var newSelectedProxy = _allProxies.FirstOrDefault(p => p.Texts.First().StartsWith(_comboBox.Text));
                if (newSelectedProxy != null)
                {
                    // The lock stops this handler from running again when Selected changes the
                    // text, and it suppresses the setter's events.
                    _locked = true;
                    // Search matching uses _allProxies, so the filter is cleared to let the match
                    // become visible before it is selected.
                    _predicateFilter.Predicate = null;
                    UpdateInfo();
                    Selected = newSelectedProxy.Value;
                    _comboBox.SelectionStart = text.Length;
                    _comboBox.SelectionLength = Text.Length - text.Length;
                    _locked = false;
                }
            }
            _textBox.Text = _comboBox.Text;
            // Reached with _locked false after auto-completion, so a selection made there is
            // reported here.
            if (_lastSelected != Selected)
            {
                _lastSelected = Selected;
                if (!_locked)
                    OnSelectedChanged();
            }
            if (!_locked)
                OnChanged();
        }

        /// <summary>
        /// Locked, and the text is restored afterwards, so adding a row leaves the typed text in
        /// place without triggering auto-completion.
        /// </summary>
        private void _tail_ToAdd(object sender, DataChainEventArgs e)
        {
            var text = _comboBox.Text;
            var lockWas = SetLock(true);
            var proxy = (ItemProxy)e.Obj;
            _shownProxies.Add(proxy);
            _comboBox.AddItem(GetItemText(proxy));
            _comboBox.Text = text;
            UpdateInfo();
            SetLock(lockWas);
        }

        /// <summary>
        /// Calls BeginUpdate only if the caller has not already, and ends only its own update. No
        /// caption refresh happens here.
        /// </summary>
        private void _tail_ToAddRange(object sender, DataChainEventArgs e)
        {
            var updating = _updating;
            if (!updating)
                BeginUpdate();
            var text = _comboBox.Text;
            var lockWas = SetLock(true);
            foreach (ItemProxy proxy in e.Enumerable)
            {
                _shownProxies.Add(proxy);
                _comboBox.AddItem(GetItemText(proxy));
            }
            _comboBox.Text = text;
            SetLock(lockWas);
            if (!updating)
                EndUpdate();
        }

        /// <summary>
        /// Clears rows and text under lock. Changed is raised afterwards only if the caller was not
        /// locked; SetValues holds a lock, so its Clear raises nothing.
        /// </summary>
        private void _tail_ToClear(object sender, EventArgs e)
        {
            var lockWas = SetLock(true);
            _shownProxies.Clear();
            _comboBox.ClearItems();
            _comboBox.ResetText();
            UpdateInfo();
            SetLock(lockWas);
            if (!_locked)
                OnChanged();
        }

        /// <summary>
        /// The row index equals the proxy's index in _shownProxies, because both lists are kept in
        /// the same order.
        /// </summary>
        private void _tail_ToRemove(object sender, DataChainEventArgs e)
        {
            var index = _shownProxies.IndexOf((ItemProxy)e.Obj);
            _shownProxies.RemoveAt(index);
            _comboBox.RemoveItem(index);
            UpdateInfo();
        }

        /// <summary>
        /// Rebuilds the row text in place and restores the previous row selection under lock.
        /// </summary>
        private void _tail_ToUpdate(object sender, DataChainEventArgs e)
        {
            var proxy = (ItemProxy)e.Obj;
            var index = _shownProxies.IndexOf(proxy);
            var lockWas = SetLock(true);
            var oldIndex = _comboBox.SelectedIndex;
            _comboBox.RemoveItem(index);
            _comboBox.InsertItem(GetItemText(proxy), index);
            _comboBox.SelectedIndex = oldIndex;
            SetLock(lockWas);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Texts can be fewer than ColumnCount; an empty array makes the proxy use obj.ToString()
        /// as its only text.
        /// </summary>
        public void Add(object obj, params string[] texts)
        {
            Condition.ArgumentIsNotNull(obj, "obj");
            Condition.ArgumentIsNotNull(texts, "texts");
            Condition.ArgumentIsInRangeIf(texts, texts.Length <= ColumnCount, "texts");
            var proxy = new ItemProxy(obj, texts);
            _allObjects.Add(obj);
            _allProxies.Add(proxy);
            _head.Add(proxy);
            OnAvailableItemsChanged();
        }

        /// <summary>
        /// Texts are given per column: texts[c][i] is column c of the i-th object. Missing or null
        /// entries become empty. Example: objects a, b with texts [["A","B"],["x"]] give a →
        /// ["A","x"] and b → ["B",""]. The whole reload runs under lock and keeps the typed text.
        /// objects is enumerated twice.
        /// </summary>
        public void SetValues(IEnumerable objects, params List<string>[] texts)
        {
            if (objects == null)
                throw new ArgumentNullException("objects");

            if (texts == null)
                throw new ArgumentNullException("texts");

            if (texts.Length > ColumnCount)
                throw new ArgumentOutOfRangeException("texts");

            var lockWas = SetLock(true);
            var text = _comboBox.Text;
            Clear();
            var proxies = new List<ItemProxy>();
            foreach (object obj in objects)
                proxies.Add(new ItemProxy(obj, GetTexts(texts, proxies.Count)));
            _allObjects.AddRange(objects.Cast<object>());
            _allProxies.AddRange(proxies);
            _head.Add(proxies);
            _comboBox.Text = text;
            SetLock(lockWas);
            OnAvailableItemsChanged();
        }

        /// <summary>
        /// Resets the filter and last reported selection. _head.Clear reaches _tail's ToClear,
        /// which empties the rows.
        /// </summary>
        public void Clear()
        {
            _allObjects.Clear();
            _allProxies.Clear();
            _predicateFilter.Predicate = null;
            _lastSelected = null;
            _head.Clear();
            OnAvailableItemsChanged();
        }

        public void CloseCombo()
        {
            _comboBox.CloseCombo();
        }

        public bool Contains(object obj)
        {
            return _allObjects.Contains(obj);
        }
        
        /// <summary>
        /// Returns only the added objects that are of type T, in add order.
        /// </summary>
        public IEnumerable<T> GetValues<T>()
	    {
            return _allObjects.OfType<T>();
	    }

        public void OpenCombo()
        {
            _comboBox.OpenCombo();
        }

        /// <summary>
        /// Throws for null or for an object that was never added. Both parallel lists lose the
        /// entry, and the chain removes its row.
        /// </summary>
        public void Remove(object obj)
        {
            Condition.ArgumentIsNotNull(obj, "obj");
            Condition.ArgumentIs(obj, Contains, "obj", "");
            var proxy = GetProxy(obj);
            _allObjects.Remove(obj);
            _allProxies.Remove(proxy);
            _head.Remove(proxy);

            OnAvailableItemsChanged();
        }

        public void SetValue(object t)
        {
            Selected = t;
        }
        /// <summary>
        /// Uses the first visible row (current page and filter), or clears the selection when no
        /// rows are shown.
        /// </summary>
        public void SelectFirst()
        {
            var first = _shownProxies.FirstOrDefault();
            Selected = first != null ? first.Value : null;
        }

      /// <summary>
      /// Same argument rules as Add, except that obj must already be present. The new texts are
      /// stored in the proxy and passed down the chain, where ToUpdate rewrites its row.
      /// </summary>
      public void Update(object obj, params string[] texts)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            if (texts == null)
                throw new ArgumentNullException("texts");

            if (texts.Length > ColumnCount)
                throw new ArgumentOutOfRangeException("texts");

            if (!Contains(obj))
                throw new ArgumentException("! Contains");

            var proxy = GetProxy(obj);
            proxy.Texts = texts;
            _head.Update(proxy);
        }

        #endregion

        #region Private Methods

        private void Arrange()
        {
            // A _dropDownWidth of 0 or less makes the list as wide as the combo.
            _comboBox.DropDownWidth = _dropDownWidth > 0 ? _dropDownWidth : _comboBox.Width;
            _comboBox.ItemHeight = 0;
            _comboBox.ColumnCaptionHeight = 0;
        }

        /// <summary>
        /// Acts only when no row is selected and some items are hidden by filter or paging. It
        /// looks for an exact text match across all items, clears the filter and selects it.
        /// Example: with the page showing only "Bern", typing "Berlin" and pressing Enter selects
        /// "Berlin".
        /// </summary>
        private bool AutoSelect()
        {
            if (_comboBox.SelectedIndex == -1 && _shownProxies.Count < _allProxies.Count)
            {
                var proxy = FindProxy(_comboBox.Text);
                if (proxy != null)
                {
                    _predicateFilter.Predicate = null;
                    UpdateInfo();
                    Selected = proxy.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Suspends combo layout and disables UpdateInfo. EndUpdate does not call UpdateInfo, so
        /// the caption is refreshed only by a later call.
        /// </summary>
        public void BeginUpdate()
        {
            _updating = true;
            _comboBox.SuspendLayout();
        }
	   
        public void EndUpdate()
        {
            _comboBox.ResumeLayout();
            _updating = false;
        }

        /// <summary>
        /// Exact, case-sensitive matching. A first-column match anywhere wins over a match in any
        /// other column.
        /// </summary>
        private ItemProxy FindProxy(string text)
        {
            return _allProxies.FirstOrDefault(p => p.Texts.First() == text) ??
                _allProxies.FirstOrDefault(p => p.Texts.Skip(1).Any(t => t == text));
        }

        /// <summary>
        /// Example: texts ["A","B"] become "A", the separator, "B". A proxy with no texts gives "".
        /// </summary>
        private string GetItemText(ItemProxy proxy)
        {
            StringBuilder text = null;
            foreach (string t in proxy.Texts)
            {
                if (text == null)
                    text = new StringBuilder();
                else
                    text.Append(_comboBox.AddItemSeparator);
                text.Append(t);
            }
            return text == null ? "" : text.ToString();
        }

        /// <summary>
        /// Depends on the parallel lists. An object that is not present gives IndexOf −1, and the
        /// indexer then throws ArgumentOutOfRangeException.
        /// </summary>
        private ItemProxy GetProxy(object obj)
        {
            return _allProxies[_allObjects.IndexOf(obj)];
        }

        /// <summary>
        /// Picks entry index from each column list, using "" for short lists and null entries.
        /// </summary>
        private static string[] GetTexts(List<string>[] texts, int index)
        {
            var result = new string[texts.Length];
            for (var i = 0; i < result.Length; i++)
                result[i] = (texts[i].Count > index ? texts[i][index] : string.Empty) ?? string.Empty;
            return result;
        }

        /// <summary>
        /// Keeps the same row position on the new page, clamped to that page's row count. Example:
        /// row 9 selected and a next page of 4 rows gives row 3.
        /// </summary>
        private void NextPage()
        {
            if (_book.PageIndex + 1 < _book.PageCount)
            {
                var index = _comboBox.SelectedIndex;
                _book.PageIndex++;
                if (index >= 0)
                    _comboBox.SelectedIndex = index < _shownProxies.Count ? index : _shownProxies.Count - 1;
            }
        }

        /// <summary>
        /// Mirrors NextPage in the other direction, with the same clamping of the row.
        /// </summary>
        private void PreviousPage()
        {
            if (_book.PageIndex > 0)
            {
                var index = _comboBox.SelectedIndex;
                _book.PageIndex--;
                if (index >= 0)
                    _comboBox.SelectedIndex = index < _shownProxies.Count ? index : _shownProxies.Count - 1;
            }
        }

        /// <summary>
        /// An empty mask removes the filter. The list is closed while the filter changes and then
        /// reopened to show the results. Changed is raised even if the caller was locked.
        /// </summary>
        private void Search(string mask, bool incremental)
        {
            if (_comboBox.DroppedDown)
                _comboBox.CloseCombo();
            var lockWas = SetLock(true);
            if (mask.Length == 0)
                _predicateFilter.Predicate = null;
            else
                UpdateSearchPredicate(mask, incremental);
            SetLock(lockWas);
            OnChanged();
            _comboBox.OpenCombo();
        }

        /// <summary>
        /// Returns the previous state so callers can restore it, which lets locked sections nest.
        /// </summary>
        private bool SetLock(bool status)
        {
            var statusWas = _locked;
            _locked = status;
            return statusWas;
        }

        /// <summary>
        /// Switches to all pages, which also makes DisplayLimit read 0. An open list is closed
        /// first and reopened afterwards.
        /// </summary>
        private void ShowAll()
        {
            var lockWas = SetLock(true);
            var dropped = _comboBox.DroppedDown;
            if (dropped)
                _comboBox.CloseCombo();
            _book.PageViewMode = ComponentDataChainBook.ViewMode.AllPages;
            if (dropped)
                _comboBox.OpenCombo();
            SetLock(lockWas);
        }

        /// <summary>
        /// The caption shows when a filter is active or there are several pages. Example: in
        /// single-page mode with a PageCount of 3 and PageIndex 1, the page suffix reads "Seite 2
        /// von 3". A hidden caption keeps its old text but gets height 0.
        /// </summary>
        private void UpdateInfo()
        {
            if (_updating)
                return;
            var pages = _book.PageViewMode == ComponentDataChainBook.ViewMode.SinglePage && _book.PageCount > 1;
            var showCaption = _predicateFilter.Predicate != null || pages;
            if (showCaption)
            {
                var caption = _predicateFilter.Predicate != null ? "Suchergebnisse" : "Einträge";
                if (pages)
                    caption += string.Format(" Seite {0} von {1}", _book.PageIndex + 1, _book.PageCount);
                _comboBox.Caption = caption;
            }
            if (pages)
                _comboBox.Columns[0].FooterText = "Alle...";
            _comboBox.ColumnFooters = pages;
            _comboBox.CaptionHeight = showCaption ? _captionHeight : 0;
        }

        /// <summary>
        /// Matches text as a lowercase substring of any column. Incremental search ANDs with the
        /// existing filter only when one exists and the book still holds items; otherwise the
        /// filter is replaced. For example, "ber" followed by Ctrl+F3 with "lin" keeps items
        /// containing both.
        /// </summary>
        private void UpdateSearchPredicate(string text, bool incremental)
        {
            Predicate<object> predicate = o => ((ItemProxy)o).Texts.Any(s => (s ?? string.Empty).ToLower().Contains(text.ToLower()));
            if (incremental && _predicateFilter.Predicate != null && _book.Count > 0)
            {
                var oldPredicate = _predicateFilter.Predicate;
                _predicateFilter.Predicate = o => oldPredicate(o) && predicate(o);
            }
            else
                _predicateFilter.Predicate = predicate;
        }

        #endregion

        #region ItemProxy

        /// <summary>
        /// Pairs an added object with its column texts. With no texts given, value.ToString()
        /// becomes the single text.
        /// </summary>
        internal class ItemProxy
        {
            private readonly object _value;
            private readonly List<string> _texts = new List<string>();

            internal ItemProxy(object value, params string[] texts)
            {
                _value = value;
                if (texts.Length == 0)
                    _texts.Add(value.ToString());
                else
                    _texts.AddRange(texts);
            }

            internal IEnumerable<string> Texts
            {
                get { return _texts; }
                // Replaces the texts with a copy of the given sequence; null leaves the list
                // empty.
                set
                {
                    _texts.Clear();
                    if (value != null)
                        _texts.AddRange(value);
                }
            }

            internal object Value
            {
                get { return _value; }
            }
        }

        #endregion
    }
}
