/*
 * Forwards every object unchanged and also subscribes to AddedChild on each IParent it sees, so
 * that children added to a parent later enter the chain as new Adds. _list remembers everything
 * that passed through, so an already seen child is not injected twice. RelevantChild, when set,
 * limits which children are injected. Clear, Remove and Dispose detach the handlers again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainParentAddedChild : ComponentDataChain
    {
        private IContainer components;

        /// <summary>
        /// Every object added here, including injected children; parent_AddedChild checks it to
        /// avoid duplicates.
        /// </summary>
        private readonly List<object> _list = new List<object>();

        /// <summary>
        /// Parents currently subscribed to, so the handlers can be detached later.
        /// </summary>
        private readonly List<IParent> _parents = new List<IParent>();

        /// <summary>
        /// Null lets every new child through; otherwise only children for which it returns true are
        /// injected.
        /// </summary>
        [DefaultValue(null)]
        public Predicate<IChild> RelevantChild { get; set; }

        public ComponentDataChainParentAddedChild(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public ComponentDataChainParentAddedChild()
        {
            InitializeComponent();
        }

        public override void Add(object obj)
        {
            Save(obj);

            PropagateAdd(obj);
        }

        /// <summary>
        /// Each item is saved, so every IParent in the batch is subscribed, and the batch is then
        /// forwarded as one range.
        /// </summary>
        public override void Add(IEnumerable enumerable)
        {
            foreach (var item in enumerable)
            {
                Save(item);
            }

            PropagateAdd(enumerable);
        }

        /// <summary>
        /// Handlers are detached before the list is cleared, so no parent keeps injecting children
        /// into an emptied node.
        /// </summary>
        public override void Clear()
        {
            foreach (var parent in _parents)
            {
                parent.AddedChild -= parent_AddedChild;
            }

            _parents.Clear();
            _list.Clear();

            PropagateClear();
        }

        /// <summary>
        /// Only the parent itself loses its subscription; children injected because of it stay in
        /// _list and downstream.
        /// </summary>
        public override void Remove(object obj)
        {
            if (obj is IParent)
            {
                var parent = (IParent)obj;

                parent.AddedChild -= parent_AddedChild;

                _parents.Remove(parent);
            }

            _list.Remove(obj);

            PropagateRemove(obj);
        }

        /// <summary>
        /// Goes through the public Add, so a child that is itself an IParent is subscribed too, and
        /// its own later children follow.
        /// </summary>
        private void parent_AddedChild(object sender, TypedEventArgs<IChild> e)
        {
            var child = e.Argument;

            if (!_list.Contains(child) && (RelevantChild == null || RelevantChild(child)))
            {
                Add(child);
            }
        }

        /// <summary>
        /// Saving the same parent twice subscribes it twice; each Remove detaches one handler and
        /// one list entry.
        /// </summary>
        private void Save(object obj)
        {
            _list.Add(obj);

            if (obj is IParent)
            {
                var parent = (IParent)obj;

                parent.AddedChild += parent_AddedChild;

                _parents.Add(parent);
            }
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

        /// <summary>
        /// Handlers are detached whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (var parent in _parents)
            {
                parent.AddedChild -= parent_AddedChild;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
