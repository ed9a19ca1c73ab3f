/*
 * Generic tree node holding one data value, a parent that is fixed at construction, and a private
 * list of children. A child must be created with this node as its parent before AddChild accepts
 * it; CreateChild does both steps. Adding or removing a child raises AddedChild or RemovedChild
 * with that child. Because Parent never changes, a removed node still points to its old parent and
 * cannot be added under another node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public class TreeNode<T>
    {
        private T _data;
        private readonly TreeNode<T> _parent;

        public event EventHandler<TypedEventArgs<TreeNode<T>>> AddedChild;

        public event EventHandler<TypedEventArgs<TreeNode<T>>> RemovedChild;

        private readonly List<TreeNode<T>> _children = new List<TreeNode<T>>();

        public TreeNode(TreeNode<T> parent)
        {
            _parent = parent;
        }

        public TreeNode()
        {
            _parent = null;
        }

        public int ChildCount
        {
            get { return _children.Count; }
        }

        public T Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public TreeNode<T> Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Counted recursively up the parent chain: the root is 0, its child is 1, and a grandchild
        /// is 2.
        /// </summary>
        public int Level
        {
            get
            {
                if (_parent != null)
                {
                    return _parent.Level + 1;
                }
                return 0;
            }
        }

        private void OnAddedChild(TreeNode<T> child)
        {
            if (AddedChild != null)
            {
                AddedChild(this, new TypedEventArgs<TreeNode<T>>(child));
            }
        }

        private void OnRemovedChild(TreeNode<T> child)
        {
            if (RemovedChild != null)
            {
                RemovedChild(this, new TypedEventArgs<TreeNode<T>>(child));
            }
        }

        /// <summary>
        /// Rejects a node built for another parent, and rejects a node that is already a child.
        /// Both raise ArgumentException before the list or any event is touched.
        /// </summary>
        public void AddChild(TreeNode<T> child)
        {
            if (child.Parent != this)
            {
                throw new ArgumentException("child.Parent");
            }
            if (_children.Contains(child))
            {
                throw new ArgumentException("child bereits enthalten");
            }
            _children.Add(child);
            OnAddedChild(child);
        }

        public TreeNode<T> CreateChild(T data)
        {
            var node = new TreeNode<T>(this) {Data = data};
            AddChild(node);
            return node;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the internal list and it stays in step with the
        /// events.
        /// </summary>
        public List<TreeNode<T>> GetChildren()
        {
            return new List<TreeNode<T>>(_children);
        }

        /// <summary>
        /// Depth-first in pre-order: each child is followed by all of its own descendants. A root
        /// with children A and B, where A has child A1, yields A, A1, B. An empty list is returned
        /// for a leaf.
        /// </summary>
        public List<TreeNode<T>> GetDescendants()
        {
            var list = new List<TreeNode<T>>();
            foreach (var child in _children)
            {
                list.Add(child);
                list.AddRange(child.GetDescendants());
            }
            return list;
        }

        /// <summary>
        /// Throws ArgumentException for a node that is not a child. The removed node keeps its
        /// Parent reference.
        /// </summary>
        public void RemoveChild(TreeNode<T> child)
        {
            if (!_children.Contains(child))
            {
                throw new ArgumentException();
            }
            _children.Remove(child);
            OnRemovedChild(child);
        }
    }
}
