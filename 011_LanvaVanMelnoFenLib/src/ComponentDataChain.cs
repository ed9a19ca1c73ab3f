/*
 * Links components into a singly linked chain in which each Clear, Add, Remove or Update call
 * first raises the matching event on this node and then forwards the same call to Next, so one
 * call at the head reaches every node down the chain. Derived classes override the public virtual
 * entry points to store, filter or transform data, and call the protected Propagate methods to
 * pass on whatever should continue. Event handlers run through ThreadSafe, which sends them to the
 * SynchronizationContext captured at construction. The Propagating flag is raised while a
 * propagation is running, so subclasses can tell when a call comes from inside one.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChain : Component
    {
        /// <summary>
        /// Signature shared by the per-item and range events; the item or collection travels in
        /// DataChainEventArgs.
        /// </summary>
        public delegate void DataChainEventHandler(object sender, DataChainEventArgs e);

        private bool _propagating;

        private IContainer components;

        /// <summary>
        /// Following node, or null at the end of the chain; a Next that leads back to this node
        /// would make every call recurse without end.
        /// </summary>
        public ComponentDataChain Next { get; set; }

        /// <summary>
        /// True from the moment one of the Propagate methods starts until it returns, which covers
        /// both this node's handlers and the whole downstream chain.
        /// </summary>
        protected bool Propagating
        {
            get => _propagating;
            private set
            {
                lock (new object())
                {
                    _propagating = value;
                }
            }
        }

        /// <summary>
        /// Taken from the constructing thread; null when that thread has no context, and handlers
        /// then run directly on the calling thread.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; private set; }

        public ComponentDataChain(IContainer container)
        {
            // Registers with the designer container so the container disposes this component along
            // with its other components.
            container.Add(this);

            InitializeComponent();

            SynchronizationContext = SynchronizationContext.Current;
        }

        public ComponentDataChain()
        {
            InitializeComponent();

            SynchronizationContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// The base only forwards; derived overrides drop their own state first and then call
        /// PropagateClear.
        /// </summary>
        public virtual void Clear()
        {
            PropagateClear();
        }

        /// <summary>
        /// In this base implementation a null item is rejected before any event is raised, so
        /// neither listeners nor Next receive it.
        /// </summary>
        public virtual void Add(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            PropagateAdd(obj);
        }

        /// <summary>
        /// A collection goes out as one ToAddRange event and one Add(IEnumerable) call on Next, not
        /// item by item.
        /// </summary>
        public virtual void Add(IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                throw new ArgumentNullException(nameof(enumerable));
            }

            PropagateAdd(enumerable);
        }

        public virtual void Remove(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            PropagateRemove(obj);
        }

        public virtual void Update(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            PropagateUpdate(obj);
        }

        public event DataChainEventHandler ToAdd;

        public event DataChainEventHandler ToAddRange;

        public event EventHandler ToClear;

        public event DataChainEventHandler ToRemove;

        public event DataChainEventHandler ToUpdate;

        private void OnToAdd(object obj)
        {
            // When nobody listens, the marshalling through ThreadSafe is skipped entirely.
            if (ToAdd != null)
            {
                ThreadSafe(() => ToAdd(this, new DataChainEventArgs(obj)));
            }
        }

        private void OnToAddRange(IEnumerable enumerable)
        {
            if (ToAddRange != null)
            {
                ThreadSafe(() => ToAddRange(this, new DataChainEventArgs(enumerable)));
            }
        }

        private void OnToClear()
        {
            if (ToClear != null)
            {
                ThreadSafe(() => ToClear(this, EventArgs.Empty));
            }
        }

        private void OnToRemove(object obj)
        {
            if (ToRemove != null)
            {
                ThreadSafe(() => ToRemove(this, new DataChainEventArgs(obj)));
            }
        }

        private void OnToUpdate(object obj)
        {
            if (ToUpdate != null)
            {
                ThreadSafe(() => ToUpdate(this, new DataChainEventArgs(obj)));
            }
        }

        /// <summary>
        /// Order matters: this node's own listeners see the item before any downstream node does,
        /// and Next receives it through its public Add, so that node's overrides apply to it.
        /// </summary>
        protected void PropagateAdd(object obj)
        {
            Propagating = true;

            OnToAdd(obj);

            Next?.Add(obj);

            Propagating = false;
        }

        /// <summary>
        /// The debugger steps over this overload instead of into it.
        /// </summary>
        [DebuggerHidden]
        protected void PropagateAdd(IEnumerable enumerable)
        {
            Propagating = true;

            OnToAddRange(enumerable);

            Next?.Add(enumerable);

            Propagating = false;
        }

        protected void PropagateClear()
        {
            Propagating = true;

            OnToClear();
            Next?.Clear();

            Propagating = false;
        }

        protected void PropagateRemove(object obj)
        {
            Propagating = true;

            OnToRemove(obj);

            Next?.Remove(obj);

            Propagating = false;
        }

        protected void PropagateUpdate(object obj)
        {
            Propagating = true;

            OnToUpdate(obj);

            Next?.Update(obj);

            Propagating = false;
        }

        /// <summary>
        /// Send runs the delegate synchronously and waits for it, so propagation stays in order:
        /// Next is not called until handlers on the captured thread have finished.
        /// </summary>
        protected void ThreadSafe(MethodInvoker invoker)
        {
            if (SynchronizationContext != null)
            {
                SynchronizationContext.Send(a => invoker(), null);
            }
            else
            {
                invoker();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unlinks the successor and drops every subscriber, so a disposed node neither
            // forwards nor notifies; Next itself is not disposed.
            Next = null;

            ToAdd = null;
            ToAddRange = null;
            ToClear = null;
            ToRemove = null;
            ToUpdate = null;

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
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
    }
}
