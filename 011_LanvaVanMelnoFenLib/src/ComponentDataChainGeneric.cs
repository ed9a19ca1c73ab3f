/*
 * Routes incoming objects by type for subclasses that care about only one type T. The sealed
 * public overrides send instances of T to protected virtual typed overloads, whose default is
 * plain propagation. Other objects are forwarded unchanged on Add and dropped on Remove and
 * Update. Subclasses override only the typed overloads.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class ComponentDataChainGeneric<T> : ComponentDataChain
    {
        private IContainer components;

        protected ComponentDataChainGeneric(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        protected ComponentDataChainGeneric()
        {
            InitializeComponent();
        }

        public sealed override void Add(object obj)
        {
            // Non-T objects bypass the typed overload and go straight on to Next.
            Condition.ArgumentIsNotNull(obj, nameof(obj));

            if (obj is T)
            {
                Add((T)obj);
            }
            else
            {
                PropagateAdd(obj);
            }
        }

        /// <summary>
        /// Splits the batch into the T elements, which go through the typed Add as one list, and
        /// the rest, which follow as a second range. Downstream therefore gets two range events,
        /// and the second is sent even when it is empty. Except also removes duplicates among the
        /// remaining objects, comparing them with Equals.
        /// </summary>
        public sealed override void Add(IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                throw new System.ArgumentNullException(nameof(enumerable));
            }

            var list = enumerable.OfType<T>().ToList();

            Add(list);

            PropagateAdd(enumerable.OfType<object>().Except(list.OfType<object>()));
        }

        /// <summary>
        /// Unlike Add, objects that are not T end here and are not forwarded to Next.
        /// </summary>
        public sealed override void Remove(object obj)
        {
            if (obj == null)
            {
                throw new System.ArgumentNullException(nameof(obj));
            }

            if (obj is T)
            {
                Remove((T)obj);
            }
        }

        public sealed override void Update(object obj)
        {
            if (obj == null)
            {
                throw new System.ArgumentNullException(nameof(obj));
            }

            if (obj is T)
            {
                Update((T)obj);
            }
        }

        /// <summary>
        /// Default typed behaviour: forward unchanged; subclasses such as the gating chain override
        /// these.
        /// </summary>
        protected virtual void Add(T obj)
        {
            PropagateAdd(obj);
        }

        protected virtual void Add(IEnumerable<T> enumerable)
        {
            PropagateAdd(enumerable);
        }

        protected virtual void Remove(T obj)
        {
            PropagateRemove(obj);
        }

        protected virtual void Update(T t)
        {
            PropagateUpdate(t);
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

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
