/*
 * Stores and forwards everything unchanged, like its storage base, and also tracks which stored
 * objects satisfy Predicate. After each change it first propagates and then recomputes the
 * matching set. MatchingChanged fires, carrying the whole matching list, only when the membership
 * of that set differs from before.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDataChainPredicateNotifier : ComponentDataChainStorage
    {
        private Predicate<object> _predicate;

        private IContainer components;

        /// <summary>
        /// The list passed to MatchingChanged is this field itself. A change normally replaces it
        /// with a new list, but clearing the predicate empties it in place.
        /// </summary>
        private List<object> _matching = new List<object>();

        public Predicate<object> Predicate
        {
            get => _predicate;
            set
            {
                _predicate = value;

                // Skipped while this node is propagating, for example when one of its own handlers
                // assigns a predicate. The running Add, Remove or Update recomputes once
                // propagation ends.
                if (!Propagating)
                {
                    UpdateMatching();
                }
            }
        }

        public ComponentDataChainPredicateNotifier(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public ComponentDataChainPredicateNotifier()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Matching is recomputed after forwarding, so MatchingChanged follows the downstream
        /// events.
        /// </summary>
        public override void Add(object obj)
        {
            Save(obj);

            PropagateAdd(obj);

            UpdateMatching();
        }

        public override void Add(IEnumerable enumerable)
        {
            Save(enumerable);

            PropagateAdd(enumerable);

            UpdateMatching();
        }

        public override void Clear()
        {
            base.Clear();

            UpdateMatching();
        }

        public override void Remove(object obj)
        {
            Delete(obj);

            PropagateRemove(obj);

            UpdateMatching();
        }

        public override void Update(object obj)
        {
            PropagateUpdate(obj);

            UpdateMatching();
        }

        public event DataChainEventHandler MatchingChanged;

        private void OnMatchingChanged()
        {
            // Raised through ThreadSafe, like the chain events.
            if (MatchingChanged != null)
            {
                ThreadSafe(() => MatchingChanged(this, new DataChainEventArgs(_matching)));
            }
        }

        /// <summary>
        /// Order is ignored: old [a, b] and new [b, a] raise nothing. Old [a, a] and new [a, b]
        /// have equal counts, but b is not in the old list, so the event fires. With no predicate,
        /// the event fires only if the list was not already empty.
        /// </summary>
        private void UpdateMatching()
        {
            if (_predicate != null)
            {
                var matching = GetValues<object>(o => _predicate(o)).ToList();

                if ((matching.Count != _matching.Count) || matching.Any(o => !_matching.Contains(o)) || _matching.Any(o => !matching.Contains(o)))
                {
                    _matching = matching;

                    OnMatchingChanged();
                }
            }
            else if (_matching.Count > 0)
            {
                _matching.Clear();

                OnMatchingChanged();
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
