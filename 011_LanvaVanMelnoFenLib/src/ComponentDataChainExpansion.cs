/*
 * Gates objects by parent so that downstream receives at most one child per parent until that
 * parent is released. An object with no known parent becomes visible at once and is recorded as a
 * key in _partial. Its first child fills the key's single slot and is forwarded, and later
 * siblings wait in _waiting. Release(parent) forwards all waiting children of that parent, gives
 * each of them a slot of its own, and forwards the first waiting child of each. Remove and Update
 * keep the slots filled by promoting the next waiting sibling, and all four collections are
 * guarded by the lock on _partial.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public sealed class ComponentDataChainExpansion : ComponentDataChainGeneric<IUserDeletableObject>
    {
        private IContainer components;

        /// <summary>
        /// Every object passed to Add, visible or not; PrepareAdd uses it to tell whether a parent
        /// is known to this node.
        /// </summary>
        private readonly List<IUserDeletableObject> _list = new List<IUserDeletableObject>();

        /// <summary>
        /// Keys are visible objects whose children are still gated; the value is the one child
        /// currently let through, or null while the slot is free.
        /// </summary>
        private readonly Dictionary<IUserDeletableObject, IUserDeletableObject> _partial = new Dictionary<IUserDeletableObject, IUserDeletableObject>();

        /// <summary>
        /// Parents already released; children added later under them pass straight through.
        /// </summary>
        private readonly List<IUserDeletableObject> _released = new List<IUserDeletableObject>();

        /// <summary>
        /// Children held back and never forwarded, so removing one later tells downstream nothing.
        /// </summary>
        private readonly List<IUserDeletableObject> _waiting = new List<IUserDeletableObject>();

        public ComponentDataChainExpansion(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public ComponentDataChainExpansion()
        {
            InitializeComponent();
        }

        /// <summary>
        /// All four collections are emptied under one lock before downstream is cleared.
        /// </summary>
        public override void Clear()
        {
            lock (_partial)
            {
                _list.Clear();

                _released.Clear();
                _partial.Clear();
                _waiting.Clear();
            }

            PropagateClear();
        }

        /// <summary>
        /// Example: A is visible with slot B1, and B2 and B3 are waiting. Release(A) takes B2 and
        /// B3 out of waiting, moves A to _released, and gives B2, B3 and B1 each a slot filled with
        /// their first waiting child, here none. Downstream then receives one range containing B2
        /// and B3; B1 is not sent again because it was already visible. An object that is not a key
        /// is ignored.
        /// </summary>
        public void Release(IUserDeletableObject userDeletableObject)
        {
            Condition.ArgumentIsNotNull(userDeletableObject, nameof(userDeletableObject));

            IEnumerable<IUserDeletableObject> toPropagate = null;

            lock (_partial)
            {
                if (_partial.ContainsKey(userDeletableObject))
                {
                    var children = _waiting.Where(o => o.Parent == userDeletableObject).ToList();
                    _waiting.RemoveAll(children.Contains);

                    var current = _partial[userDeletableObject];
                    _partial.Remove(userDeletableObject);
                    _released.Add(userDeletableObject);

                    var successors = new List<IUserDeletableObject>();

                    var parents = current == null ? children : children.Concat(new[] { current });

                    foreach (var item in parents)
                    {
                        var parent = item;

                        var successor = _waiting.FirstOrDefault(o => o.Parent == parent);
                        _partial[parent] = successor;

                        if (successor != null)
                        {
                            _waiting.Remove(successor);

                            successors.Add(successor);
                        }
                    }

                    toPropagate = children.Concat(successors);
                }
            }

            if (toPropagate != null)
            {
                // Propagation happens after the lock is released, so downstream handlers never run
                // while it is held.
                PropagateAdd(toPropagate);
            }
        }

        /// <summary>
        /// Each Release can add the released node's children as new keys, so the loop works down
        /// generation by generation until no key is left.
        /// </summary>
        public void ReleaseAll()
        {
            while (_partial.Count > 0)
            {
                Release(_partial.First().Key);
            }
        }

        /// <summary>
        /// The whole batch enters _list before any item is classified, so a child can find its
        /// parent in the same batch. A child listed before its parent is still held back, because
        /// the parent is not yet a key when the child is checked.
        /// </summary>
        protected override void Add(IEnumerable<IUserDeletableObject> enumerable)
        {
            lock (_partial)
            {
                _list.AddRange(enumerable);
            }

            var accepted = enumerable.Where(PrepareAdd).ToList();

            if (accepted.Any())
            {
                PropagateAdd(accepted);
            }
        }

        /// <summary>
        /// The item is forwarded only if PrepareAdd let it through; otherwise it waits silently.
        /// </summary>
        protected override void Add(IUserDeletableObject userDeletableObject)
        {
            var propagate = false;

            lock (_partial)
            {
                _list.Add(userDeletableObject);

                propagate = PrepareAdd(userDeletableObject);
            }

            if (propagate)
            {
                PropagateAdd(userDeletableObject);
            }
        }

        /// <summary>
        /// Cases in order: a released or key object is removed downstream; a parent's visible child
        /// is removed and its slot goes to the next waiting sibling, which is then added
        /// downstream; a waiting object is dropped quietly, since downstream never saw it; anything
        /// else is forwarded as a removal.
        /// </summary>
        protected override void Remove(IUserDeletableObject userDeletableObject)
        {
            IUserDeletableObject removed = null;
            IUserDeletableObject successor = null;

            lock (_partial)
            {
                _list.Remove(userDeletableObject);

                if (_released.Contains(userDeletableObject))
                {
                    _released.Remove(userDeletableObject);

                    removed = userDeletableObject;
                }
                else if (_partial.ContainsKey(userDeletableObject))
                {
                    _partial.Remove(userDeletableObject);

                    removed = userDeletableObject;
                }
                else if (_partial.ContainsKey(userDeletableObject.Parent) && _partial[userDeletableObject.Parent] == userDeletableObject)
                {
                    removed = userDeletableObject;

                    var o = _waiting.FirstOrDefault(x => x.Parent == userDeletableObject.Parent);
                    _partial[userDeletableObject.Parent] = o;
                    if (o != null)
                    {
                        _waiting.Remove(o);
                        successor = o;
                    }
                }
                else if (_waiting.Contains(userDeletableObject))
                {
                    _waiting.Remove(userDeletableObject);
                }
                else
                {
                    removed = userDeletableObject;
                }
            }

            if (removed != null)
            {
                PropagateRemove(removed);
            }

            if (successor != null)
            {
                PropagateAdd(successor);
            }
        }

        /// <summary>
        /// Waiting objects are not reported. If the object fills a slot under a key that is no
        /// longer its parent, that slot passes to the key's next waiting child, which is then added
        /// downstream. If its current parent has a free slot, the object takes that slot.
        /// </summary>
        protected override void Update(IUserDeletableObject userDeletableObject)
        {
            IUserDeletableObject updated = null;
            IUserDeletableObject successor = null;

            lock (_partial)
            {
                if (!_waiting.Contains(userDeletableObject))
                {
                    updated = userDeletableObject;
                }
                if (_partial.Any(p => p.Value == userDeletableObject))
                {
                    var existing = _partial.First(p => p.Value == userDeletableObject);
                    if (existing.Value.Parent != existing.Key)
                    {
                        successor = _waiting.FirstOrDefault(o => o.Parent == existing.Key);
                        _partial[existing.Key] = successor;

                        if (successor != null)
                        {
                            _waiting.Remove(successor);
                        }
                    }
                }

                if ((userDeletableObject.Parent != null) && _partial.ContainsKey(userDeletableObject.Parent) && (_partial[userDeletableObject.Parent] == null))
                {
                    _partial[userDeletableObject.Parent] = userDeletableObject;
                }
            }

            if (updated != null)
            {
                PropagateUpdate(updated);
            }

            if (successor != null)
            {
                PropagateAdd(successor);
            }
        }

        /// <summary>
        /// Returns true when the object should be forwarded now. Example: a root R is added and
        /// becomes a key with an empty slot. Child C1 finds R's slot free and takes it (true).
        /// Child C2 finds the slot taken and waits (false). A child whose parent is released or
        /// unknown becomes a new key itself (true).
        /// </summary>
        private bool PrepareAdd(IUserDeletableObject obj)
        {
            if ((obj.Parent == null) || _released.Contains(obj.Parent) || !_list.Contains(obj.Parent))
            {
                _partial.Add(obj, null);

                return true;
            }

            if (_partial.ContainsKey(obj.Parent) && (_partial[obj.Parent] == null))
            {
                _partial[obj.Parent] = obj;

                return true;
            }

            _waiting.Add(obj);

            return false;
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
