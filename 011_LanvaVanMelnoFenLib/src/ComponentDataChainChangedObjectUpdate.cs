/*
 * Passes IChangeableObject items on unchanged and turns each item's Changed event into an Update
 * call for that item, so later processing hears about edits without the caller reporting them. The
 * items are kept in a list only so their subscriptions can be undone on Clear, on Remove and when
 * the component is disposed.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainChangedObjectUpdate : ComponentDataChainGeneric<IChangeableObject>
    {
        public ComponentDataChainChangedObjectUpdate(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            // On disposal the component unsubscribes from every tracked item, so the items stop
            // holding a reference to it through their Changed events.
            Disposed += new EventHandler(ComponentDataChainChangedObjectUpdate_Disposed);
        }

        public ComponentDataChainChangedObjectUpdate()
        {
            InitializeComponent();
            Disposed += new EventHandler(ComponentDataChainChangedObjectUpdate_Disposed);
        }

        private readonly List<IChangeableObject> _list = new List<IChangeableObject>();

        protected override void Add(IChangeableObject obj)
        {
            // There is no duplicate check: adding the same item twice subscribes twice and stores
            // it twice.
            obj.Changed += changableObject_Changed;
            _list.Add(obj);

            PropagateAdd(obj);
        }

        protected override void Add(IEnumerable<IChangeableObject> enumerable)
        {
            foreach (IChangeableObject o in enumerable)
            {
                o.Changed += changableObject_Changed;
            }
            _list.AddRange(enumerable);
            PropagateAdd(enumerable);
        }

        public override void Clear()
        {
            foreach (IChangeableObject o in _list)
            {
                o.Changed -= changableObject_Changed;
            }
            _list.Clear();

            PropagateClear();
        }

        protected override void Remove(IChangeableObject obj)
        {
            // Detaches one subscription and removes one stored occurrence of the item.
            obj.Changed -= changableObject_Changed;
            _list.Remove(obj);

            PropagateRemove(obj);
        }

        private void ComponentDataChainChangedObjectUpdate_Disposed(object sender, EventArgs e)
        {
            foreach (IChangeableObject obj in _list)
            {
                obj.Changed -= changableObject_Changed;
            }
        }

        /// <summary>
        /// Routes through the base Update(object) with the changed item as the argument.
        /// </summary>
        private void changableObject_Changed(object sender, EventArgs e)
        {
            this.Update(sender);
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
