using System;
using System.Collections;
using System.Data;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Hilfsklasse, die einen Menueintrag beschreibt. Dient
    /// zum Aufbau des Menues.
    /// </summary>
    public class MenuEntry : IComparable
    {
        #region Konstruktion

        public MenuEntry(string caption, EventHandler method)
            : this(null, caption, method)
        { }

        /// <summary>
        /// Passing a parent registers this entry with it right away. A caption the parent already
        /// has throws DuplicateNameException.
        /// </summary>
        public MenuEntry(MenuEntry parent, string caption, EventHandler method)
        {
            _parent = parent;
            _caption = caption;
            _method = method;

            if (parent != null)
            {
                parent.Add(this); // Add
            }
        }

        #endregion

        #region Verwalten

        /// <summary>
        /// Entfernt ein Kindelement (aus der Liste).
        /// </summary>
        /// <param name="child"></param>
        public void Remove(MenuEntry child)
        {
            // Children are keyed by caption, so any entry with the same caption is removed, not
            // only this exact instance.
            if (_children.Contains(child.Caption))
            {
                _children.Remove(child.Caption);
            }
        }

        /// <summary>
        ///  Fügt ein Kind hinzu.
        /// </summary>
        /// <param name="child"></param>
        private void Add(MenuEntry child)
        {
            if (_children.ContainsKey(child.Caption))
            {
                throw new DuplicateNameException();
            }
            else if (child.Parent != this)
            {
                throw new ArgumentException();
            }

            _children.Add(child.Caption, child);
        }

        #endregion

        #region Eigenschaften

        /// <summary>
        /// Über den Key (also Caption) kann auf die Kind-
        /// elemente zugegriffen werden. Gibt aus der Liste
        /// zurück. Im Falle eines Fehlers wird null zurück gegeben.
        /// </summary>
        /// <param name="childCaption"></param>
        /// <returns></returns>
        public MenuEntry this[string childCaption]
        {
            get
            {
                // The Hashtable indexer returns null for an unknown caption, so lookup never
                // throws for a missing key.
                return _children[childCaption] as MenuEntry;
            }
        }

        /// <summary>
        /// Gibt die Anzahl der Methoden dieses Eintrags zurück.
        /// </summary>
        public int MethodCount
        {
            get
            {
                if (_method == null)
                {
                    return 0;
                }
                else
                {
                    // Counts every delegate combined into the handler.
                    return _method.GetInvocationList().Length;
                }
            }
        }

        /// <summary>
        /// Gibt die Anzahl der Kindelemente dieses Eintrags zurück.
        /// </summary>
        public int ChildCount
        {
            get
            {
                return _children.Count;
            }
        }

        /// <summary>
        /// Beschriftung des Eintrag.
        /// </summary>
        public string Caption
        {
            get { return _caption; }
        }

        /// <summary>
        /// Methode des Eintrag.
        /// </summary>
        public EventHandler Method
        {
            get { return _method; }
            set { _method = value; }
        }

        /// <summary>
        /// Verweis zum Elterneintrag.
        /// </summary>
        public MenuEntry Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Verweis zu den Kindeinträgen.
        /// </summary>
        public ArrayList Children
        {
            get
            {
                ArrayList list = new ArrayList(_children.Values);  // Umwandlung in eine ArrayList
                // Sorted with CompareTo, meaning by Ordering when set and otherwise by Caption.
                list.Sort();            // Sortieren
                return list;            // Zurückgeben
            }
        }

        /// <summary>
        /// Sortierreihenfolge in der Baumansicht
        /// </summary>
        public string Ordering
        {
            get
            {
                return _ordering;
            }
            set
            {
                _ordering = value;
            }
        }

        #endregion

        #region benötigte Variablen

        private string _caption;
        private EventHandler _method;
        private Hashtable _children = new Hashtable();
        private MenuEntry _parent;
        private string _ordering = null;

        #endregion

        #region IComparable Member

        /// <summary>
        /// Throws on an argument that is not a MenuEntry. When the keys are equal, an entry with a
        /// method sorts before one without. For example, both keys "Edit" with only this entry
        /// having a method gives -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            MenuEntry me = (MenuEntry)obj;

            string o = _ordering ?? _caption;
            string ot = me.Ordering ?? me.Caption;
            int i = o.CompareTo(ot);

            if (i == 0)
            {
                if (Method != null && me.Method == null)
                {
                    return -1;
                }
                else if (Method == null && me.Method != null)
                {
                    return 1;
                }
            }
            return i;
        }

        #endregion
    }
}
