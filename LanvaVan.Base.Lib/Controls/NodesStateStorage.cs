using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Merkt sich, welche Knoten einer Baumtabelle aufgeklappt sind, über den Neuaufbau der Tabelle
    /// hinweg: jede Zeile eines Aufbaus erhält einen festen Schlüssel, und die Schlüssel der
    /// aufgeklappten Zeilen stehen in der übergebenen Sammlung (etwa einer Benutzereinstellung).
    /// </summary>
    public class NodesStateStorage
    {
        private readonly StringCollection _expanded;
        private readonly Dictionary<int, string> _keys = new Dictionary<int, string>();
        private int _ignore;

        public NodesStateStorage(StringCollection expanded)
        {
            _expanded = expanded ?? new StringCollection();
        }

        /// <summary> Ordnet der Zeile des aktuellen Aufbaus ihren Schlüssel zu. </summary>
        public void Add(string key, int row)
        {
            _keys[row] = key;
        }

        /// <summary> Bis zum passenden EndIgnore werden Änderungen nicht vermerkt. </summary>
        public void BeginIgnore()
        {
            _ignore++;
        }

        public void EndIgnore()
        {
            if (_ignore > 0)
            {
                _ignore--;
            }
        }

        /// <summary> Vergisst die Zeilen des letzten Aufbaus; die gemerkten Schlüssel bleiben. </summary>
        public void Clear()
        {
            _keys.Clear();
        }

        public void Collapse(int row)
        {
            string key;
            if (_ignore == 0 && _keys.TryGetValue(row, out key))
            {
                _expanded.Remove(key);
            }
        }

        public void Expand(int row)
        {
            string key;
            if (_ignore == 0 && _keys.TryGetValue(row, out key) && !_expanded.Contains(key))
            {
                _expanded.Add(key);
            }
        }

        /// <summary> Die Zeilen des aktuellen Aufbaus, deren Schlüssel als aufgeklappt gemerkt sind, von oben nach unten. </summary>
        public IEnumerable<int> GetExpanded()
        {
            return _keys.Where(k => _expanded.Contains(k.Value)).Select(k => k.Key).OrderBy(r => r).ToList();
        }
    }
}
