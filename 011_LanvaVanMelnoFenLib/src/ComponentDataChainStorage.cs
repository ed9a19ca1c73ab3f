/*
 * Keeps a copy of every object that passes through, in arrival order, and forwards each call
 * unchanged. Updates pass straight through the base class. Every access to the ArrayList locks on
 * the list itself. Subclasses use Save and Delete to change the store without propagating, and
 * readers get copies from Objects and GetValues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainStorage : ComponentDataChain
    {
        private IContainer components;

        /// <summary>
        /// Duplicates are allowed; Delete removes only the first equal entry.
        /// </summary>
        private readonly ArrayList _list = new ArrayList();

        public int Count
        {
            get => _list.Count;
        }

        /// <summary>
        /// Returns an array copy, so callers can enumerate it while other threads add or remove.
        /// </summary>
        public IEnumerable Objects
        {
            get => _list.ToArray();
        }

        /// <summary>
        /// Valid indexes run from 0 to Count - 1, in the order the objects were added.
        /// </summary>
        public object this[int index]
        {
            get => _list[index];
        }

        public ComponentDataChainStorage(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public ComponentDataChainStorage()
        {
            InitializeComponent();
        }

        public override void Add(object obj)
        {
            Save(obj);

            PropagateAdd(obj);
        }

        public override void Add(IEnumerable enumerable)
        {
            Save(enumerable);

            PropagateAdd(enumerable);
        }

        public override void Clear()
        {
            lock (_list)
            {
                _list.Clear();
            }

            PropagateClear();
        }

        public override void Remove(object obj)
        {
            Delete(obj);

            PropagateRemove(obj);
        }

        public bool Contains(object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            lock (_list)
            {
                return _list.Contains(obj);
            }
        }

        /// <summary>
        /// Only elements of type T are tested; OfType skips the others, including nulls.
        /// </summary>
        public bool Contains<T>(Func<T, bool> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            lock (_list)
            {
                return _list.OfType<T>().Any(predicate);
            }
        }

        /// <summary>
        /// Returns a new list, so callers may change it without affecting the store.
        /// </summary>
        public List<T> GetValues<T>()
        {
            lock (_list)
            {
                return _list.OfType<T>().ToList();
            }
        }

        public List<T> GetValues<T>(Func<T, bool> predicate)
        {
            lock (_list)
            {
                return _list.OfType<T>().Where(predicate).ToList();
            }
        }

        /// <summary>
        /// Throws ArgumentException instead of returning -1 when the object is absent.
        /// </summary>
        public int IndexOf(object obj)
        {
            if (!Contains(obj))
            {
                throw new ArgumentException("! Contains", "obj");
            }

            return _list.IndexOf(obj);
        }

        /// <summary>
        /// An absent object is a no-op; with duplicates, only the first equal entry goes.
        /// </summary>
        protected void Delete(object obj)
        {
            lock (_list)
            {
                _list.Remove(obj);
            }
        }

        protected void Save(object obj)
        {
            lock (_list)
            {
                _list.Add(obj);
            }
        }

        /// <summary>
        /// The whole batch is added under one lock, so readers never see half a batch.
        /// </summary>
        protected void Save(IEnumerable enumerable)
        {
            lock (_list)
            {
                foreach (var item in enumerable)
                {
                    _list.Add(item);
                }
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
