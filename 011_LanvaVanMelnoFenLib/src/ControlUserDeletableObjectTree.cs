/*
 * A WinForms control that shows IUserDeletableObject instances in a TreeView. Add, Remove and
 * Clear enter at _head, and the objects pass through the chain wired in InitializeComponent. At
 * _tail, the ToAdd, ToAddRange, ToRemove, ToUpdate and ToClear events build, move and delete
 * TreeNodes, and _treeNodes maps each shown object to its node. Check state is held by _checker
 * and copied onto node checkboxes. Selection goes through the _selector predicate and its
 * MatchingChanged event, and user actions in the tree are written back into _checker, _selector
 * and Context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ControlUserDeletableObjectTree : ControlStandard, ISimpleSearch
    {
        /// <summary>
        /// Orders nodes by Text using culture-sensitive string.Compare. The constructor installs it
        /// as TreeViewNodeSorter, so every _treeView.Sort() call uses it.
        /// </summary>
        private class NodeSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                var tx = (TreeNode)x;
                var ty = (TreeNode)y;
                return string.Compare(tx.Text, ty.Text);
            }
        }

        /// <summary>
        /// Returns the image index for an object. The result is used for both ImageIndex and
        /// SelectedImageIndex of its node.
        /// </summary>
        public delegate int ImageIndexCalculator(IUserDeletableObject obj);

        private IContainer components;
        private TreeView _treeView;
        /// <summary>
        /// Filled by _tail_ToAdd and _tail_ToAddRange, and emptied by _tail_ToRemove and
        /// _tail_ToClear. Adding an object that is already present throws, because Dictionary.Add
        /// rejects duplicate keys.
        /// </summary>
        private readonly Dictionary<IUserDeletableObject, TreeNode> _treeNodes = new Dictionary<IUserDeletableObject, TreeNode>();
        private ComponentDataChainDeletedObjectFilter _deleter;
        private ComponentDataChainChangedObjectUpdate _updater;
        private ComponentDataChainStorage _storage;
        private ComponentDataChain _tail;
        private ComponentDataChain _head;
        private ComponentDataChainPredicateNotifier _selector;
        private ComponentDataChainExpansion _expansion;
        private ContextMenuStrip _contextMenuStrip;
        private ToolStripMenuItem _toolStripMenuItemCollapse;
        private ToolStripMenuItem _toolStripMenuItemExpand;
        private ComponentDataChainCheckState _checker;
        private ComponentDataChainParentAddedChild _parentAddedChild;
        private ComponentSearch _componentSearch;
        /// <summary>
        /// While false, OnCheckChanged stays silent, so a batch of check changes raises
        /// CheckChanged only once at the end.
        /// </summary>
        private bool _propagateCheckChanged = true;
        /// <summary>
        /// Only user clicks are blocked (in _treeView_BeforeCheck). SetChecked and Check still
        /// change state while this is set.
        /// </summary>
        private bool _readonly;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The chain runs _head → _parentAddedChild → _deleter → _storage → _updater → _checker →
        /// _expansion → _selector → _tail. _tail.Next is null, so _tail ends the chain and its
        /// events are what change the TreeView.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._treeView = new System.Windows.Forms.TreeView();
            this._deleter = new LanvaVan.MelnoFen.Lib.ComponentDataChainDeletedObjectFilter(this.components);
            this._storage = new LanvaVan.MelnoFen.Lib.ComponentDataChainStorage(this.components);
            this._updater = new LanvaVan.MelnoFen.Lib.ComponentDataChainChangedObjectUpdate(this.components);
            this._checker = new LanvaVan.MelnoFen.Lib.ComponentDataChainCheckState(this.components);
            this._expansion = new LanvaVan.MelnoFen.Lib.ComponentDataChainExpansion(this.components);
            this._selector = new LanvaVan.MelnoFen.Lib.ComponentDataChainPredicateNotifier(this.components);
            this._tail = new LanvaVan.MelnoFen.Lib.ComponentDataChain(this.components);
            this._head = new LanvaVan.MelnoFen.Lib.ComponentDataChain(this.components);
            this._parentAddedChild = new LanvaVan.MelnoFen.Lib.ComponentDataChainParentAddedChild(this.components);
            this._contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this._toolStripMenuItemExpand = new System.Windows.Forms.ToolStripMenuItem();
            this._toolStripMenuItemCollapse = new System.Windows.Forms.ToolStripMenuItem();
            this._componentSearch = new LanvaVan.MelnoFen.Lib.ComponentSearch(this.components);
            this._contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _treeView
            // 
            this._treeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._treeView.HideSelection = false;
            this._treeView.Location = new System.Drawing.Point(0, 0);
            this._treeView.Name = "_treeView";
            this._treeView.Size = new System.Drawing.Size(200, 200);
            this._treeView.Sorted = true;
            this._treeView.TabIndex = 0;
            this._treeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this._treeView_BeforeCheck);
            this._treeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this._treeView_AfterCheck);
            this._treeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this._treeView_BeforeExpand);
            this._treeView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this._treeView_ItemDrag);
            this._treeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this._treeView_BeforeSelect);
            this._treeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this._treeView_AfterSelect);
            this._treeView.DragDrop += new System.Windows.Forms.DragEventHandler(this._treeView_DragDrop);
            this._treeView.DragEnter += new System.Windows.Forms.DragEventHandler(this._treeView_DragEnter);
            this._treeView.DragOver += new System.Windows.Forms.DragEventHandler(this._treeView_DragOver);
            this._treeView.DragLeave += new System.EventHandler(this._treeView_DragLeave);
            this._treeView.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this._treeView_GiveFeedback);
            this._treeView.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this._treeView_QueryContinueDrag);
            this._treeView.DoubleClick += new System.EventHandler(this._treeView_DoubleClick);
            // 
            // _deleter
            // 
            this._deleter.Next = this._storage;
            // 
            // _storage
            // 
            this._storage.Next = this._updater;
            // 
            // _updater
            // 
            this._updater.Next = this._checker;
            // 
            // _checker
            // 
            this._checker.MixedChildrenParentState = System.Windows.Forms.CheckState.Checked;
            this._checker.Next = this._expansion;
            this._checker.CheckStateChanged += new LanvaVan.MelnoFen.Lib.ComponentDataChain.DataChainEventHandler(this._checker_CheckStateChanged);
            // 
            // _expansion
            // 
            this._expansion.Next = this._selector;
            // 
            // _selector
            // 
            this._selector.Next = this._tail;
            this._selector.Predicate = null;
            this._selector.MatchingChanged += new LanvaVan.MelnoFen.Lib.ComponentDataChain.DataChainEventHandler(this._selector_MatchingChanged);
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
            // _head
            // 
            this._head.Next = this._parentAddedChild;
            // 
            // _parentAddedChild
            // 
            this._parentAddedChild.Next = this._deleter;
            // 
            // _contextMenuStrip
            // 
            this._contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripMenuItemExpand,
            this._toolStripMenuItemCollapse});
            this._contextMenuStrip.Name = "_contextMenuStrip";
            this._contextMenuStrip.Size = new System.Drawing.Size(207, 92);
            // 
            // _toolStripMenuItemExpand
            // 
            this._toolStripMenuItemExpand.Name = "_toolStripMenuItemExpand";
            this._toolStripMenuItemExpand.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this._toolStripMenuItemExpand.Size = new System.Drawing.Size(206, 22);
            this._toolStripMenuItemExpand.Text = "Alles ausklappen";
            this._toolStripMenuItemExpand.Click += new System.EventHandler(this._toolStripMenuItemExpand_Click);
            // 
            // _toolStripMenuItemCollapse
            // 
            this._toolStripMenuItemCollapse.Name = "_toolStripMenuItemCollapse";
            this._toolStripMenuItemCollapse.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q)));
            this._toolStripMenuItemCollapse.Size = new System.Drawing.Size(206, 22);
            this._toolStripMenuItemCollapse.Text = "Alles einklappen";
            this._toolStripMenuItemCollapse.Click += new System.EventHandler(this._toolStripMenuItemCollapse_Click);
            // 
            // _componentSearch
            // 
            this._componentSearch.FormStartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this._componentSearch.ToolStrip = this._contextMenuStrip;
            // 
            // ControlUserDeletableObjectTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ContextMenuStrip = this._contextMenuStrip;
            this.Controls.Add(this._treeView);
            this.Name = "ControlUserDeletableObjectTree";
            this.Size = new System.Drawing.Size(200, 200);
            this._contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public ControlUserDeletableObjectTree()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, so that later Sort calls use NodeSorter.
            _treeView.TreeViewNodeSorter = new NodeSorter();
            // Lets _componentSearch call back into Search on this control.
            _componentSearch.SimpleSearch = this;
        }

        /// <summary>
        /// Raised before the node is added to _treeNodes or the tree, so handlers see a node with
        /// no parent yet.
        /// </summary>
        public event EventHandler<TypedEventArgs<TreeNode>> AfterTreeNodeCreated;

        /// <summary>
        /// Raised after the node is detached and its dictionary entry is removed.
        /// </summary>
        public event EventHandler<TypedEventArgs<TreeNode>> AfterTreeNodeRemoved;

        /// <summary>
        /// Raised from BeforeSelect, before the selection and Context change.
        /// </summary>
        public event EventHandler BeforeChanged;

        public event EventHandler CheckChanged;

        public override bool AllowDrop
        {
            get
            {
                return _treeView.AllowDrop;
            }
            set
            {
                _treeView.AllowDrop = value;
            }
        }

        public BorderStyle BorderStyle
        {
            get
            {
                return _treeView.BorderStyle;
            }
            set
            {
                _treeView.BorderStyle = value;
            }
        }

        public bool CheckBoxes
        {
            get
            {
                return _treeView.CheckBoxes;
            }
            set
            {
                _treeView.CheckBoxes = value;
            }
        }

        /// <summary>
        /// When null, new nodes get image index -1, and _tail_ToUpdate leaves images unchanged.
        /// </summary>
        public ImageIndexCalculator ImageIndex { get; set; }
        public ImageList ImageList
        {
            get
            {
                return _treeView.ImageList;
            }
            set
            {
                _treeView.ImageList = value;
            }
        }

        /// <summary>
        /// Shares _selector.Predicate, which Select and _treeView_AfterSelect overwrite.
        /// </summary>
        [Obsolete]
        [DefaultValue(null)]
        public Predicate<object> PredicateFilter
        {
            get
            {
                return _selector.Predicate;
            }
            set
            {
                _selector.Predicate = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _readonly;
            }
            set
            {
                _readonly = value;
            }
        }

        /// <summary>
        /// Passed straight to _parentAddedChild, the first component after _head.
        /// </summary>
        [DefaultValue(null)]
        public Predicate<IChild> RelevantChild
        {
            get
            {
                return _parentAddedChild.RelevantChild;
            }
            set
            {
                _parentAddedChild.RelevantChild = value;
            }
        }

        public IUserDeletableObject Selected
        {
            get
            {
                // Returns null when no node is selected.
                return (IUserDeletableObject)_treeView.SelectedNode?.Tag;
            }
        }

        public void Add(IUserDeletableObject obj)
        {
            Condition.ArgumentIsNotNull(obj, "obj");
            // Enters at _head, so the object reaches the tree only if every component passes it on
            // to _tail.
            _head.Add(obj);
        }

        public void Add(IEnumerable<IUserDeletableObject> enumerable)
        {
            Condition.ArgumentIsNotNull(enumerable, "enumerable");
            _head.Add(enumerable);
        }

        /// <summary>
        /// Opens the base update first and the tree update second. EndUpdate closes them in reverse
        /// order.
        /// </summary>
        public override void BeginUpdate()
        {
            base.BeginUpdate();
            _treeView.BeginUpdate();
        }

        public void Check(IUserDeletableObject obj)
        {
            SetChecked(obj, true);
        }

        public void Clear()
        {
            _head.Clear();
        }

        public void CollapseAll()
        {
            _treeView.CollapseAll();
        }

        /// <summary>
        /// Unknown objects are silently ignored here, while Expand and EnsureVisible throw. With
        /// ignoreChildren true, descendants keep their own expanded state.
        /// </summary>
        public void CollapseNode(IUserDeletableObject obj)
        {
            Condition.ArgumentIsNotNull(obj, "obj");

            if (_treeNodes.ContainsKey(obj))
            {
                _treeNodes[obj].Collapse(ignoreChildren: true);
            }
        }

        public bool Contains(IUserDeletableObject obj)
        {
            Condition.ArgumentIsNotNull(obj, "obj");
            // Asks _storage, not _treeNodes, which is what EnsureVisible and Expand validate
            // against.
            return _storage.Contains(obj);
        }

        public override void EndUpdate()
        {
            _treeView.EndUpdate();
            base.EndUpdate();
        }

        public void EnsureVisible(IUserDeletableObject obj)
        {
            ValidateContainsObject(obj);
            _treeNodes[obj].EnsureVisible();
        }

        public void Expand(IUserDeletableObject obj)
        {
            ValidateContainsObject(obj);
            _treeNodes[obj].Expand();
        }

        public void ExpandAll()
        {
            // Bracketed by BeginUpdate and EndUpdate so the tree does not repaint once for every
            // node it expands.
            _treeView.BeginUpdate();
            _treeView.ExpandAll();
            _treeView.EndUpdate();
        }

        public IEnumerable<IUserDeletableObject> GetChecked()
        {
            // Returns only the Checked state; objects in other states are not included.
            return _checker.GetItems(CheckState.Checked);
        }

        public IEnumerable<IUserDeletableObject> GetExpanded()
        {
            // A node counts only if it is expanded and every ancestor is expanded. For example,
            // with A expanded over B expanded, both are returned; if A is collapsed, neither is.
            // ToList takes a snapshot.
            return _treeNodes.Where(pair => pair.Value.IsExpanded && AreAllParentsExpanded(pair.Value)).Select(pair => pair.Key).ToList();
        }

        public IUserDeletableObject GetValueAt(int x, int y)
        {
            // Takes screen coordinates and converts them to the tree's client coordinates. Returns
            // null when no node is at that point.
            return (IUserDeletableObject)_treeView.GetNodeAt(_treeView.PointToClient(new Point(x, y)))?.Tag;
        }

        public List<T> GetValues<T>() where T : IUserDeletableObject
        {
            // Answered from _storage, not from the nodes shown.
            return _storage.GetValues<T>();
        }

        public List<T> GetValues<T>(Func<T, bool> predicate) where T : IUserDeletableObject
        {
            return _storage.GetValues(predicate);
        }

        public void Remove(IUserDeletableObject obj)
        {
            _head.Remove(obj);
        }

        public bool Search(string text)
        {
            // Returns false without touching expansion when the tree reports no start node.
            if (_treeView.GetStartNodeToSearch() == null)
                return false;

            this.BeginUpdate();
            // Runs inside an update bracket before the text search, so the search sees the tree
            // after the release.
            _expansion.ReleaseAll();
            this.EndUpdate();
            return _treeView.SimpleSearch(text);
        }

        public void Select(IUserDeletableObject obj)
        {
            Condition.ArgumentIsNotNull(obj, "obj");

            // Walks up the Parent links and then reverses them, so ancestors are released from the
            // root down. For example, C under B under A gives [B, A], reversed to [A, B].
            var parents = new List<IUserDeletableObject>();
            var parent = obj;
            while (parent.Parent != null)
            {
                parents.Add(parent.Parent);
                parent = parent.Parent;
            }
            parents.Reverse();

            foreach (var p in parents)
            {
                _expansion.Release(p);
            }

            // Selection happens indirectly: the new predicate makes _selector raise
            // MatchingChanged, and _selector_MatchingChanged then selects the node.
            _selector.Predicate = o => o == obj;
        }

        public void SetChecked(IEnumerable<IUserDeletableObject> objects)
        {
            Condition.ArgumentIsNotNull(objects, "objects");

            // An empty sequence passes the check and unchecks everything. Any object missing from
            // _storage throws before any state changes.
            if (objects.Any() && !objects.All(Contains))
            {
                throw new ArgumentException("objects", "Mindestens 1 Objekt ist nicht im Baum enthalten.");
            }

            // Only the differences are applied. For example, with {A,B} checked and objects {B,C},
            // toCheck is {C} and toUncheck is {A}.
            var checkedObjects = GetChecked();
            var toCheck = objects.Except(checkedObjects).ToList();
            var toUncheck = checkedObjects.Except(objects).ToList();

            // Silences the CheckChanged raised for each object by _checker_CheckStateChanged, so
            // exactly one is raised at the end.
            _propagateCheckChanged = false;
            _treeView.BeginUpdate();
            toUncheck.ForEach(o => _checker[o] = CheckState.Unchecked);
            toCheck.ForEach(o => _checker[o] = CheckState.Checked);
            _treeView.EndUpdate();
            _propagateCheckChanged = true;
            OnCheckChanged();
        }

        public void SetChecked(IUserDeletableObject obj, bool isChecked)
        {
            Condition.ArgumentIsNotNull(obj, "obj");
            // Throws unless _storage contains obj. CheckChanged then follows through
            // _checker_CheckStateChanged.
            Condition.ArgumentIs(obj, Contains, "obj");

            _checker[obj] = isChecked ? CheckState.Checked : CheckState.Unchecked;
        }

        private void _checker_CheckStateChanged(object sender, DataChainEventArgs e)
        {
            var obj = (IUserDeletableObject)e.Obj;
            // Objects without a node are ignored, and so is their CheckChanged.
            if (_treeNodes.ContainsKey(obj))
            {
                // BeforeCheck is detached so that ReadOnly cannot cancel this programmatic update
                // and _expansion.Release is not called. Any state other than Checked shows as
                // unchecked.
                _treeView.BeforeCheck -= _treeView_BeforeCheck;
                _treeNodes[obj].Checked = _checker[obj] == CheckState.Checked;
                _treeView.BeforeCheck += _treeView_BeforeCheck;
                OnCheckChanged();
            }
        }

        private void _selector_MatchingChanged(object sender, DataChainEventArgs e)
        {
            if (e.Obj != null)
            {
                // A non-null object must already have a node, otherwise the dictionary lookup
                // throws.
                _treeView.SelectedNode = _treeNodes[(IUserDeletableObject)e.Obj];
                _treeView.SelectedNode.EnsureVisible();
            }
            else
            {
                _treeView.SelectedNode = null;
            }
        }

        private void _tail_ToAdd(object sender, DataChainEventArgs e)
        {
            var isSortNecessary = false;
            var obj = (IUserDeletableObject)e.Obj;
            // Falls back to -1 when no ImageIndex calculator is set.
            var imageIndex = ImageIndex?.Invoke(obj) ?? -1;
            var treeNode = new TreeNode(obj.ToString(), imageIndex, imageIndex) { Tag = obj, Checked = _checker[obj] == CheckState.Checked };
            OnAfterTreeNodeCreated(treeNode);

            _treeNodes.Add(obj, treeNode);
            // A parent without a node makes the object a root node. The parent must therefore
            // reach _tail first for the child to nest; a later ToUpdate can move it.
            if (obj.Parent == null || !_treeNodes.ContainsKey(obj.Parent))
            {
                _treeView.Nodes.Add(treeNode);
                isSortNecessary = true;
            }
            else
            {
                _treeNodes[obj.Parent].Nodes.Add(treeNode);
                // A child added under a collapsed parent does not trigger a sort here.
                isSortNecessary |= _treeNodes[obj.Parent].IsExpanded;
            }

            if (isSortNecessary)
            {
                _treeView.Sort();
            }
        }

        private void _tail_ToAddRange(object sender, DataChainEventArgs e)
        {
            // Opens its own update only when none is running. A caller that already holds an
            // update gets no Sort from this method.
            var localUpdate = !this.Updating;
            if (localUpdate)
            {
                this.BeginUpdate();
            }

            var sortNecessary = false;
            // Items are processed in enumeration order, so a parent listed after its child leaves
            // that child at root level.
            foreach (IUserDeletableObject obj in e.Enumerable)
            {
                var imageIndex = ImageIndex?.Invoke(obj) ?? -1;
                var treeNode = new TreeNode(obj.ToString(), imageIndex, imageIndex) { Tag = obj, Checked = _checker[obj] == CheckState.Checked };
                OnAfterTreeNodeCreated(treeNode);

                _treeNodes.Add(obj, treeNode);

                if (obj.Parent == null || !_treeNodes.ContainsKey(obj.Parent))
                {
                    _treeView.Nodes.Add(treeNode);
                    sortNecessary = true;
                }
                else
                {
                    _treeNodes[obj.Parent].Nodes.Add(treeNode);
                    sortNecessary |= _treeNodes[obj.Parent].IsExpanded;
                }
            }

            if (localUpdate)
            {
                if (sortNecessary)
                {
                    _treeView.Sort();
                }
                this.EndUpdate();
            }
        }

        private void _tail_ToClear(object sender, EventArgs e)
        {
            // Skipped once the tree is disposed, which leaves both the nodes and _treeNodes as
            // they are.
            if (!_treeView.IsDisposed)
            {
                _treeView.Nodes.Clear();
                _treeNodes.Clear();
            }
        }

        private void _tail_ToRemove(object sender, DataChainEventArgs e)
        {
            var obj = (IUserDeletableObject)e.Obj;
            // Throws if obj has no node. Removing the node also detaches its child nodes, but
            // their dictionary entries go only with their own ToRemove.
            var node = _treeNodes[obj];
            node.Remove();
            _treeNodes.Remove(obj);
            OnAfterTreeNodeRemoved(node);
        }

        private void _tail_ToUpdate(object sender, DataChainEventArgs e)
        {
            var obj = (IUserDeletableObject)e.Obj;
            if (!_treeNodes.ContainsKey(obj))
            {
                throw new ArgumentException();
            }

            var node = _treeNodes[obj];
            // The node is moved only when the new parent is shown and differs from the current
            // parent node. A parent without a node leaves the node where it is.
            if (obj.Parent != null && _treeNodes.ContainsKey(obj.Parent))
            {
                if (node.Parent == null || obj.Parent != node.Parent.Tag)
                {
                    node.Remove();
                    _treeNodes[obj.Parent].Nodes.Add(node);
                }
            }
            else if (obj.Parent == null && node.Parent != null)
            {
                node.Remove();
                _treeView.Nodes.Add(node);
            }

            // The image is recomputed only when a calculator is set, and both indices are written
            // only on a change.
            if (ImageIndex != null)
            {
                var imageIndex = ImageIndex.Invoke(obj);
                if (node.ImageIndex != imageIndex)
                {
                    node.ImageIndex = imageIndex;
                    node.SelectedImageIndex = imageIndex;
                }
            }

            var text = obj.ToString();
            if (node.Text != text)
            {
                node.Text = obj.ToString();

                // Sorting can change the selection, so it is restored with AfterSelect detached to
                // avoid a second Context rebuild and OnChanged.
                var selected = _treeView.SelectedNode;
                _treeView.Sort();
                _treeView.AfterSelect -= _treeView_AfterSelect;
                _treeView.SelectedNode = selected;
                _treeView.AfterSelect += _treeView_AfterSelect;
            }
        }

        private void _toolStripMenuItemCollapse_Click(object sender, EventArgs e)
        {
            _treeView.CollapseAll();
        }

        private void _toolStripMenuItemExpand_Click(object sender, EventArgs e)
        {
            // Same bracketed ExpandAll as the public ExpandAll method.
            _treeView.BeginUpdate();
            _treeView.ExpandAll();
            _treeView.EndUpdate();
        }

        private void _treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            var obj = (IUserDeletableObject)e.Node.Tag;
            // Suppresses the CheckChanged from _checker_CheckStateChanged. AfterCheck is detached
            // because that handler sets node.Checked again, which would re-enter this method. One
            // CheckChanged is raised at the end.
            _propagateCheckChanged = false;
            _treeView.AfterCheck -= _treeView_AfterCheck;
            _checker[obj] = e.Node.Checked ? CheckState.Checked : CheckState.Unchecked;
            _treeView.AfterCheck += _treeView_AfterCheck;
            _propagateCheckChanged = true;
            OnCheckChanged();
        }

        private void _treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Assumes a node is selected, since the handler reads SelectedNode.Tag directly.
            var selected = _treeView.SelectedNode.Tag;
            // The predicate is replaced only when it does not already match. MatchingChanged is
            // detached meanwhile so _selector_MatchingChanged does not reselect the node.
            if (_selector.Predicate == null || !_selector.Predicate(selected))
            {
                _selector.MatchingChanged -= _selector_MatchingChanged;
                _selector.Predicate = o => o == selected;
                _selector.MatchingChanged += _selector_MatchingChanged;
            }

            var selectedType = selected.GetType();
            // Context is cleared and then holds only the selected object, keyed by its runtime
            // type, which is also set as Main.
            var localUpdate = this.Context.BeginUpdate();
            this.Context.Clear();
            this.Context.Main = selectedType;
            this.Context.Set(selectedType, selected);
            this.Context.EndUpdate(localUpdate);

            OnChanged();
        }

        private void _treeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            // Cancelling here blocks AfterCheck, so _checker never sees a user click while
            // ReadOnly is set.
            if (_readonly)
            {
                e.Cancel = true;
                return;
            }
            _expansion.Release((IUserDeletableObject)e.Node.Tag);
        }

        private void _treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            _expansion.Release((IUserDeletableObject)e.Node.Tag);
        }

        private void _treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            OnBeforeChanged();
        }

        private void _treeView_DoubleClick(object sender, EventArgs e)
        {
            OnDoubleClick(e);
        }

        private void _treeView_DragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(e);
        }

        private void _treeView_DragEnter(object sender, DragEventArgs e)
        {
            OnDragEnter(e);
        }

        private void _treeView_DragLeave(object sender, EventArgs e)
        {
            OnDragLeave(e);
        }

        private void _treeView_DragOver(object sender, DragEventArgs e)
        {
            // Called on every DragOver, before the event is forwarded to this control's own
            // handlers.
            NativeMethods.Scroll(_treeView);
            OnDragOver(e);
        }

        private void _treeView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            OnGiveFeedback(e);
        }

        private void _treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            var obj = ((TreeNode)e.Item).Tag;
            // Only left-button drags of nodes with a Tag start a drag.
            if (e.Button == MouseButtons.Left && obj != null)
            {
                var dataObject = new DataObject();
                // Keyed by the runtime type, so a drop target must ask for that exact type to get
                // the object back.
                dataObject.SetData(obj.GetType(), obj);
                _treeView.DoDragDrop(dataObject, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
            }
        }

        private void _treeView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            OnQueryContinueDrag(e);
        }

        /// <summary>
        /// Recurses up to the root, which must itself be expanded. For example, B under collapsed A
        /// gives false; B under expanded A gives true.
        /// </summary>
        private static bool AreAllParentsExpanded(TreeNode node)
        {
            if (node.Parent != null)
            {
                return node.Parent.IsExpanded && AreAllParentsExpanded(node.Parent);
            }
            else
            {
                return node.IsExpanded;
            }
        }

        private void OnAfterTreeNodeCreated(TreeNode treeNode)
        {
            AfterTreeNodeCreated?.Invoke(this, new TypedEventArgs<TreeNode>(treeNode));
        }

        private void OnAfterTreeNodeRemoved(TreeNode treeNode)
        {
            AfterTreeNodeRemoved?.Invoke(this, new TypedEventArgs<TreeNode>(treeNode));
        }

        private void OnBeforeChanged()
        {
            BeforeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnCheckChanged()
        {
            // Raises nothing while _propagateCheckChanged is false or no handler is attached.
            if (CheckChanged != null && _propagateCheckChanged)
            {
                CheckChanged(this, EventArgs.Empty);
            }
        }

        private void ValidateContainsObject(IUserDeletableObject obj)
        {
            Condition.ArgumentIsNotNull(obj, "obj");
            // Checks _treeNodes rather than _storage and throws with its own message when no node
            // is shown for obj.
            Condition.ArgumentIs(obj, o => _treeNodes.ContainsKey(o), "obj", "Das Objekt wird nicht im Baum angezeigt.");
        }
    }
}
