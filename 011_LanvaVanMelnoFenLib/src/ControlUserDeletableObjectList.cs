/*
 * A Windows Forms user control that shows objects in an inner ControlList, but sends every Add,
 * AddRange, Remove and Clear through a chain of linked components instead of changing the list
 * directly. The chain runs from _head through _deletedFilter, _updater and _predicateFilter to
 * _tail. Only the events that _tail raises change the inner list. Queries, selection, checking,
 * column settings and drag-and-drop events go straight to or from the inner list.
 * InitializeComponent builds and links the chain, so it must run before any other member is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ControlUserDeletableObjectList : ControlStandard, ISimpleSearch
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Entry point of the chain. Each public mutation starts here, never at the inner list.
        /// </summary>
        private ComponentDataChain _head;
        private ComponentDataChainDeletedObjectFilter _deletedFilter;
        private ComponentDataChainChangedObjectUpdate _updater;
        /// <summary>
        /// Last link of the chain, with Next set to null. Its five events are the only path by
        /// which Add, AddRange, Remove and Clear reach _controlList.
        /// </summary>
        private ComponentDataChain _tail;
        /// <summary>
        /// Read and written by PredicateFilter. It sits just before _tail, so its predicate acts
        /// after the deleted filter and the updater.
        /// </summary>
        private ComponentDataChainPredicateFilter _predicateFilter;
        private ControlList _controlList;

        public ControlUserDeletableObjectList()
        {
            // Every property and method dereferences fields created here. Skipping this call would
            // make them throw NullReferenceException.
            InitializeComponent();
        }

        public override bool AllowDrop
        {
            get
            {
                return _controlList.AllowDrop;
            }
            set
            {
                // Assigns only on a real change, so setting the same value leaves the inner list
                // untouched.
                if (value != _controlList.AllowDrop)
                {
                    _controlList.AllowDrop = value;
                }
            }
        }

        public bool CheckBoxes { get { return _controlList.CheckBoxes; } set { _controlList.CheckBoxes = value; } }

        [System.ComponentModel.DefaultValue(null)]
        public HorizontalAlignment[] ColumnAlignments { get { return _controlList.ColumnAlignments; } set { _controlList.ColumnAlignments = value; } }

        [System.ComponentModel.DefaultValue(null)]
        public string[] ColumnCaptions { get { return _controlList.ColumnCaptions; } set { _controlList.ColumnCaptions = value; } }

        [System.ComponentModel.DefaultValue(0)]
        public int ColumnCount { get { return _controlList.ColumnCount; } set { _controlList.ColumnCount = value; } }

        [System.ComponentModel.DefaultValue(null)]
        public string[] ColumnFormats { get { return _controlList.ColumnFormats; } set { _controlList.ColumnFormats = value; } }

        [System.ComponentModel.DefaultValue(null)]
        public string[] ColumnNames { get { return _controlList.ColumnNames; } set { _controlList.ColumnNames = value; } }

        [System.ComponentModel.DefaultValue(null)]
        public int[] ColumnWidths { get { return _controlList.ColumnWidths; } set { _controlList.ColumnWidths = value; } }

        public Context Context { get { return _controlList.Context; } }

        public ContextMenuStrip ContextMenuStrip { get { return _controlList.ContextMenuStrip; } set { _controlList.ContextMenuStrip = value; } }

        public int Count { get { return _controlList.Count; } }

        public System.ICustomFormatter Formatter { get { return _controlList.Formatter; } set { _controlList.Formatter = value; } }

        public ImageList ImageList { get { return _controlList.ImageList; } set { _controlList.ImageList = value; } }

        [System.ComponentModel.DefaultValue(false)]
        public bool MultiSelect { get { return _controlList.MultiSelect; } set { _controlList.MultiSelect = value; } }

        [System.ComponentModel.DefaultValue(null)]
        public string OrderingColumn { get { return _controlList.OrderingColumn; } set { _controlList.OrderingColumn = value; } }

        /// <summary>
        /// Unlike the other properties, this targets the chain, not the inner list.
        /// InitializeComponent starts it at null.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public Predicate<object> PredicateFilter { get { return _predicateFilter.Predicate; } set { _predicateFilter.Predicate = value; } }

        [System.ComponentModel.DefaultValue(false)]
        public bool ReverseOrdering { get { return _controlList.ReverseOrdering; } set { _controlList.ReverseOrdering = value; } }

        /// <summary>
        /// The getter casts, so a selected object that does not implement IUserDeletableObject
        /// throws InvalidCastException. A null selection passes through as null.
        /// </summary>
        public IUserDeletableObject Selected { get { return (IUserDeletableObject)_controlList.Selected; } set { _controlList.Selected = value; } }

        /// <summary>
        /// Base state is opened before the inner list's, and EndUpdate closes them in reverse
        /// order, so the two stay nested.
        /// </summary>
        public override void BeginUpdate()
        {
            base.BeginUpdate();
            _controlList.BeginUpdate();
        }

        /// <summary>
        /// The empty body keeps the base class's menu creation from running for this control. Its
        /// menu is whatever ContextMenuStrip assigns to the inner list.
        /// </summary>
        protected override void CreateContextMenu()
        {
        }

        public override void EndUpdate()
        {
            _controlList.EndUpdate();
            base.EndUpdate();
        }

        /// <summary>
        /// Re-raises the inner list's Changed event as this control's own.
        /// </summary>
        private void _controlList_Changed(object sender, EventArgs e)
        {
            this.OnChanged();
        }

        /// <summary>
        /// Objects arrive here only after passing every link of the chain.
        /// </summary>
        private void _tail_ToAdd(object sender, DataChainEventArgs e)
        {
            _controlList.Add(e.Obj);
        }

        private void _tail_ToAddRange(object sender, DataChainEventArgs e)
        {
            _controlList.AddRange(e.Enumerable);
        }

        private void _tail_ToClear(object sender, EventArgs e)
        {
            _controlList.Clear();
        }

        private void _tail_ToRemove(object sender, DataChainEventArgs e)
        {
            _controlList.Remove(e.Obj);
        }

        private void _tail_ToUpdate(object sender, DataChainEventArgs e)
        {
            _controlList.Update(e.Obj);
        }

        /// <summary>
        /// The drag events are re-raised on this control, because the inner list fills the whole
        /// area and receives the drag itself.
        /// </summary>
        private void ControlList_DragDrop(object sender, DragEventArgs e)
        {
            this.OnDragDrop(e);
        }

        private void ControlList_DragEnter(object sender, DragEventArgs e)
        {
            this.OnDragEnter(e);
        }

        private void ControlList_DragLeave(object sender, EventArgs e)
        {
            this.OnDragLeave(e);
        }

        private void ControlList_DragOver(object sender, DragEventArgs e)
        {
            this.OnDragOver(e);
        }

        private void ControlList_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            this.OnGiveFeedback(e);
        }

        private void ControlList_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            this.OnQueryContinueDrag(e);
        }

        public void Add(IUserDeletableObject obj)
        {
            // The duplicate check asks the inner list. So it sees only objects that reached the
            // list through _tail, not everything ever sent into the chain.
            Condition.ArgumentIs<IUserDeletableObject>(obj, (IUserDeletableObject o) => { return !this.Contains(o); }, "obj", "Contains!");

            _head.Add(obj);
        }

        public void AddRange<T>(IEnumerable<T> objects)
        {
            Condition.ArgumentIsNotNull(objects, "objects");
            // The whole sequence is checked before anything enters the chain. One object that is
            // already present fails the call with the resource message.
            Condition.ArgumentsAre(objects, (T obj) => { return !this.Contains(obj); }, Properties.Resources.ExceptionMessageListContainsAny, "");

            _head.Add((IEnumerable)objects);
        }

        public void Clear()
        {
            // Clear also goes through the chain, and the inner list is emptied when _tail raises
            // ToClear.
            _head.Clear();
        }

        /// <summary>
        /// The argument is boxed to object and looked up in the inner list only.
        /// </summary>
        public bool Contains<T>(T t)
        {
            return _controlList.Contains((object)t);
        }

        public bool ContainsColumn(string columnName)
        {
            return _controlList.ContainsColumn(columnName);
        }

        public IEnumerable<IUserDeletableObject> GetChecked()
        {
            return _controlList.GetChecked().Cast<IUserDeletableObject>();
        }

        public IEnumerable<IUserDeletableObject> GetSelected()
        {
            return _controlList.GetSelected().Cast<IUserDeletableObject>();
        }

        public List<T> GetValues<T>() where T : class, IUserDeletableObject
        {
            return _controlList.GetValues<T>();
        }

        /// <summary>
        /// There is no presence check here, unlike Add. Whether the object is really removed
        /// depends on the chain passing it to _tail.
        /// </summary>
        public void Remove(IUserDeletableObject obj)
        {
            _head.Remove(obj);
        }

        public bool Search(string mask)
        {
            return _controlList.Search(mask);
        }

        public void Select(int index)
        {
            _controlList.Select(index);
        }

        public void SetChecked<T>(IEnumerable<T> @checked) where T : IUserDeletableObject
        {
            _controlList.SetChecked(@checked);
        }

        public void SetComparer(string columnName, IComparer comparer)
        {
            _controlList.SetComparer(columnName, comparer);
        }

        public void SetFormatProvider(string columnName, System.IFormatProvider provider)
        {
            _controlList.SetFormatProvider(columnName, provider);
        }

        public void SetSelected<T>(IEnumerable<T> selected) where T : IUserDeletableObject
        {
            _controlList.SetSelected(selected);
        }

        /// <summary>
        /// components owns all five chain links, so disposing it disposes them. The inner list is a
        /// child control and goes with the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Link order is head, deleted filter, updater, predicate filter, tail. The inner list's
        /// defaults are empty column arrays and null selection and formatter, and it is docked to
        /// fill the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._head = new LanvaVan.MelnoFen.Lib.ComponentDataChain(this.components);
            this._deletedFilter = new LanvaVan.MelnoFen.Lib.ComponentDataChainDeletedObjectFilter(this.components);
            this._updater = new LanvaVan.MelnoFen.Lib.ComponentDataChainChangedObjectUpdate(this.components);
            this._predicateFilter = new LanvaVan.MelnoFen.Lib.ComponentDataChainPredicateFilter(this.components);
            this._tail = new LanvaVan.MelnoFen.Lib.ComponentDataChain(this.components);
            this._controlList = new LanvaVan.MelnoFen.Lib.ControlList();
            this.SuspendLayout();
            // 
            // _head
            // 
            this._head.Next = this._deletedFilter;
            // 
            // _deletedFilter
            // 
            this._deletedFilter.Next = this._updater;
            // 
            // _updater
            // 
            this._updater.Next = this._predicateFilter;
            // 
            // _predicateFilter
            // 
            this._predicateFilter.Next = this._tail;
            this._predicateFilter.Predicate = null;
            // 
            // _tail
            // 
            this._tail.Next = null;
            this._tail.ToAdd += new LanvaVan.MelnoFen.Lib.ComponentDataChain.DataChainEventHandler(this._tail_ToAdd);
            this._tail.ToAddRange += new LanvaVan.MelnoFen.Lib.ComponentDataChain.DataChainEventHandler(this._tail_ToAddRange);
            this._tail.ToClear += new System.EventHandler(this._tail_ToClear);
            this._tail.ToRemove += new LanvaVan.MelnoFen.Lib.ComponentDataChain.DataChainEventHandler(this._tail_ToRemove);
            this._tail.ToUpdate += new LanvaVan.MelnoFen.Lib.ComponentDataChain.DataChainEventHandler(this._tail_ToUpdate);
            // 
            // _controlList
            // 
            this._controlList.CheckBoxes = false;
            this._controlList.ColumnAlignments = new System.Windows.Forms.HorizontalAlignment[0];
            this._controlList.ColumnCaptions = new string[0];
            this._controlList.ColumnFormats = new string[0];
            this._controlList.ColumnNames = new string[0];
            this._controlList.ColumnWidths = new int[0];
            this._controlList.ContextMain = null;
            this._controlList.DefaultContextMenuStrip = null;
            this._controlList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._controlList.Formatter = null;
            this._controlList.ImageList = null;
            this._controlList.Location = new System.Drawing.Point(0, 0);
            this._controlList.Name = "_controlList";
            this._controlList.Selected = null;
            this._controlList.Size = new System.Drawing.Size(217, 482);
            this._controlList.TabIndex = 1;
            this._controlList.Changed += new System.EventHandler(this._controlList_Changed);
            this._controlList.DragDrop += new System.Windows.Forms.DragEventHandler(this.ControlList_DragDrop);
            this._controlList.DragEnter += new System.Windows.Forms.DragEventHandler(this.ControlList_DragEnter);
            this._controlList.DragOver += new System.Windows.Forms.DragEventHandler(this.ControlList_DragOver);
            this._controlList.DragLeave += new System.EventHandler(this.ControlList_DragLeave);
            this._controlList.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.ControlList_GiveFeedback);
            this._controlList.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ControlList_QueryContinueDrag);
            // 
            // ControlUserDeletableObjectList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._controlList);
            this.Name = "ControlUserDeletableObjectList";
            this.Size = new System.Drawing.Size(217, 482);
            this.ResumeLayout(false);
        }
    }
}
