/*
 * Stores every object it receives, through the storage base, but forwards only those that pass
 * Predicate. _passed records which stored objects are currently visible downstream. Assigning
 * Predicate rebuilds the downstream view: Update clears everything below and re-adds the stored
 * objects that match. Update(object) re-checks a single object and turns it into an add, update or
 * remove downstream.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainPredicateFilter : ComponentDataChainStorage
    {
        private Predicate<object> _predicate;

        private IContainer components;

        /// <summary>
        /// Objects downstream has received and not yet lost; it decides between add, update and
        /// remove.
        /// </summary>
        private readonly List<object> _passed = new List<object>();

        public Predicate<object> Predicate
        {
            get => _predicate;
            // Every assignment, even of the same predicate, clears downstream and re-adds the
            // matching objects.
            set
            {
                _predicate = value;

                Update();
            }
        }

        public ComponentDataChainPredicateFilter(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public ComponentDataChainPredicateFilter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Example: stored [1, 2, 3, 4] with an "is even" predicate gives _passed = [2, 4], and
        /// downstream receives Clear followed by the range [2, 4]. list stays a deferred query, so
        /// each downstream enumeration runs the predicate again.
        /// </summary>
        public void Update()
        {
            IEnumerable<object> list = GetValues<object>();

            _passed.Clear();

            if (_predicate != null)
            {
                list = list.Where(o => _predicate(o));
            }

            _passed.AddRange(list);

            PropagateClear();
            PropagateAdd(list);
        }

        public override void Add(object obj)
        {
            Save(obj);

            if ((Predicate == null) || Predicate(obj))
            {
                _passed.Add(obj);
                PropagateAdd(obj);
            }
        }

        /// <summary>
        /// All items are stored; only the matches are forwarded, as one range that is sent even
        /// when nothing matched.
        /// </summary>
        public override void Add(IEnumerable enumerable)
        {
            Save(enumerable);

            var list = enumerable.OfType<object>();

            if (Predicate != null)
            {
                list = list.Where(o => Predicate(o));
            }

            _passed.AddRange(list);
            PropagateAdd(list);
        }

        public override void Clear()
        {
            _passed.Clear();

            base.Clear();
        }

        /// <summary>
        /// Always removed from storage; downstream hears about it only if the object was visible
        /// there.
        /// </summary>
        public override void Remove(object obj)
        {
            Delete(obj);

            if (_passed.Contains(obj))
            {
                _passed.Remove(obj);
                PropagateRemove(obj);
            }
        }

        /// <summary>
        /// Passes and visible: Update. Passes but not visible: Add. Fails but visible: Remove.
        /// Fails and not visible: nothing. Storage itself is not touched here.
        /// </summary>
        public override void Update(object obj)
        {
            if ((Predicate == null) || Predicate(obj))
            {
                if (_passed.Contains(obj))
                {
                    PropagateUpdate(obj);
                }
                else
                {
                    _passed.Add(obj);
                    PropagateAdd(obj);
                }
            }
            else
            {
                if (_passed.Contains(obj))
                {
                    _passed.Remove(obj);

                    PropagateRemove(obj);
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
