/*
 * Passes on only items whose IsDeleted is false, and withdraws an item as soon as it raises
 * Deleted by routing that event into Remove. The list of passed items lets Clear, Remove and
 * disposal unsubscribe from Deleted again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainDeletedObjectFilter : ComponentDataChainGeneric<IUserDeletableObject>
    {

        public ComponentDataChainDeletedObjectFilter(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            Disposed += new EventHandler(ComponentDataChainDeletedObjectFilter_Disposed);
        }

        public ComponentDataChainDeletedObjectFilter()
        {
            InitializeComponent();
        }

        private readonly List<IUserDeletableObject> _list = new List<IUserDeletableObject>();

        protected override void Add(IUserDeletableObject obj)
        {
            // Items already deleted on arrival are dropped silently and never subscribed to.
            if (!obj.IsDeleted)
            {
                obj.Deleted += new EventHandler(userDeletableObject_Deleted);
                _list.Add(obj);
                PropagateAdd(obj);
            }
        }

        protected override void Add(IEnumerable<IUserDeletableObject> enumerable)
        {
            // ToList takes a snapshot, so the filter runs once and the same items are subscribed,
            // stored and passed on.
            var undeletedObjects = enumerable.Where<IUserDeletableObject>(o => !o.IsDeleted).ToList();
            foreach (IUserDeletableObject o in undeletedObjects)
            {
                o.Deleted += new EventHandler(userDeletableObject_Deleted);
            }
            _list.AddRange(undeletedObjects);

            PropagateAdd(undeletedObjects);
        }

        public override void Clear()
        {
            foreach (IUserDeletableObject o in _list)
            {
                // A new EventHandler still unsubscribes the earlier one, because delegates with
                // the same target and method compare equal.
                o.Deleted -= new EventHandler(userDeletableObject_Deleted);
            }
            _list.Clear();
            PropagateClear();
        }

        protected override void Remove(IUserDeletableObject obj)
        {
            // Ignores items that were filtered out or already removed, so a second Deleted event
            // or a Remove of an unknown item sends nothing.
            if (_list.Contains(obj))
            {
                obj.Deleted -= new EventHandler(userDeletableObject_Deleted);
                _list.Remove(obj);
                PropagateRemove(obj);
            }
        }

        private void ComponentDataChainDeletedObjectFilter_Disposed(object sender, EventArgs e)
        {
            foreach (IUserDeletableObject obj in _list)
            {
                obj.Deleted -= new EventHandler(userDeletableObject_Deleted);
            }
        }

        private void userDeletableObject_Deleted(object sender, EventArgs e)
        {
            // Goes through the base Remove(object) with the deleted item as the argument.
            this.Remove(sender);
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
