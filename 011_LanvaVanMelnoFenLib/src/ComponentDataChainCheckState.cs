/*
 * Keeps a CheckState for every item passed through, arranges the items as a tree by each item's
 * Parent, and passes the items themselves on unchanged. Setting a state through the indexer first
 * pushes it down to all descendants, then recomputes the ancestors from their children, raising
 * CheckStateChanged for each item whose state actually changes. A parent whose children agree
 * takes their common state; one whose children differ takes MixedChildrenParentState. The parent
 * seen at Add time is stored in _parents, so Update can detect a move and recompute both the old
 * and the new parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainCheckState : ComponentDataChainGeneric<IUserDeletableObject>
    {
        public ComponentDataChainCheckState(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }
        public ComponentDataChainCheckState()
        {
            InitializeComponent();
        }


        [System.ComponentModel.DefaultValue(CheckState.Indeterminate)]
        public CheckState MixedChildrenParentState { get; set; }

        /// <summary>
        /// Reading or writing needs a non-null item that has been added, otherwise
        /// ArgumentNullException or ArgumentException is thrown. Writing an equal state does
        /// nothing.
        /// </summary>
        public CheckState this[IUserDeletableObject obj]
        {
            get
            {
                if (obj == null)
                { throw new ArgumentNullException("obj"); }
                if (!Contains(obj))
                { throw new ArgumentException("! Contains"); }
                return _states[obj];
            }

            set
            {
                if (obj == null)
                { throw new ArgumentNullException("obj"); }
                if (!Contains(obj))
                { throw new ArgumentException("! Contains"); }

                if (_states[obj] != value)
                { SetState(obj, value); }
            }
        }

        public event DataChainEventHandler CheckStateChanged;

        /// <summary>
        /// Maps each item to its parent as of the last Add or Update; children are found by
        /// scanning this map.
        /// </summary>
        private readonly Dictionary<IUserDeletableObject, IUserDeletableObject> _parents = new Dictionary<IUserDeletableObject, IUserDeletableObject>();
        /// <summary>
        /// The keys of this map define which items Contains reports.
        /// </summary>
        private readonly Dictionary<IUserDeletableObject, CheckState> _states = new Dictionary<IUserDeletableObject, CheckState>();

        protected override void Add(IUserDeletableObject obj)
        {
            Save(obj);
            PropagateAdd(obj);
        }

        protected override void Add(IEnumerable<IUserDeletableObject> enumerable)
        {
            foreach (IUserDeletableObject obj in enumerable)
            {
                Save(obj);
            }
            PropagateAdd(enumerable);
        }

        public override void Clear()
        {
            _states.Clear();
            _parents.Clear();

            PropagateClear();
        }

        protected override void Remove(IUserDeletableObject obj)
        {
            if (obj == null)
            { throw new ArgumentNullException("obj"); }
            if (!Contains(obj))
            { throw new ArgumentException("! Contains"); }
            // Only the item itself is dropped, then its parent is recomputed from its remaining
            // children; a parent left with no children keeps its current state.
            Delete(obj);
            TakeStateFromChildren(obj.Parent);
        }

        protected override void Update(IUserDeletableObject obj)
        {
            // Throws KeyNotFoundException for an item that was never added, because the dictionary
            // indexer is used directly.
            var oldParent = _parents[obj];
            var newParent = obj.Parent;
            // A move recomputes the old parent from the children it still has and the new parent
            // with the moved item included.
            if (!ReferenceEquals(oldParent, newParent))
            {
                _parents[obj] = newParent;
                TakeStateFromChildren(oldParent);
                TakeStateFromChildren(newParent);
            }
            PropagateUpdate(obj);
        }

        private void OnCheckStateChanged(IUserDeletableObject o)
        {
            if (CheckStateChanged != null)
            {
                CheckStateChanged(this, new DataChainEventArgs(o));
            }
        }

        public bool Contains(IUserDeletableObject obj)
        {
            if (obj == null)
            { throw new ArgumentNullException("obj"); }
            return _states.ContainsKey(obj);
        }


        public List<IUserDeletableObject> GetItems(CheckState state)
        {
            List<IUserDeletableObject> result = new List<IUserDeletableObject>();
            foreach (var state_pair in _states.Where(p => p.Value == state))
            {
                result.Add(state_pair.Key);
            }
            return result;
        }
        private void Delete(IUserDeletableObject obj)
        {
            _states.Remove(obj);
            _parents.Remove(obj);

            PropagateRemove(obj);
        }


        private List<IUserDeletableObject> GetChildren(IUserDeletableObject parent)
        {
            var children = new List<IUserDeletableObject>();
            // A linear scan over all items that compares parents by reference, so each lookup
            // takes time in proportion to the number of items.
            foreach (var pair in _parents.Where(p => ReferenceEquals(p.Value, parent)))
            {
                children.Add(pair.Key);
            }
            return children;
        }

        private void PropagateDown(IUserDeletableObject root, CheckState state)
        {
            foreach (var child in GetChildren(root))
            {
                // Compares with the root's state before it is overwritten, which SetState relies
                // on by calling this first; each child's own descendants are set before the child.
                if (state != _states[root])
                {
                    PropagateDown(child, state);
                    _states[child] = state;
                    OnCheckStateChanged(child);
                }
            }
        }

        private void Save(IUserDeletableObject obj)
        {
            // New items start Unchecked, and Dictionary.Add throws for an item added twice.
            _states.Add(obj, CheckState.Unchecked);
            _parents.Add(obj, obj.Parent);
        }

        private void SetState(IUserDeletableObject obj, CheckState state)
        {
            if (state != _states[obj])
            {
                PropagateDown(obj, state);
                _states[obj] = state;
                OnCheckStateChanged(obj);
                // After the subtree is set, the ancestors are recomputed from the bottom up.
                TakeStateFromChildren(obj.Parent);
            }
        }

        private void TakeStateFromChildren(IUserDeletableObject parent)
        {
            if ((parent != null) && Contains(parent))
            {
                List<IUserDeletableObject> children = GetChildren(parent);
                if (children.Count > 0)
                {
                    IEnumerable<CheckState> states = children.Select(c => _states[c]).Distinct();
                    // Children Checked and Checked give Checked; Checked and Unchecked give
                    // MixedChildrenParentState.
                    CheckState state = (states.Count() == 1) ? states.First() : MixedChildrenParentState;
                    if (state != _states[parent])
                    {
                        _states[parent] = state;
                        OnCheckStateChanged(parent);
                        // Recursion stops at a parent whose state does not change, at a null
                        // parent, or at one that was never added.
                        TakeStateFromChildren(parent.Parent);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        private System.ComponentModel.IContainer components;
    }
}
