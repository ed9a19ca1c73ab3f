/*
 * Keeps a second dictionary mapping each value back to its key; the members declared with new
 * update both, but only when called through a Map reference.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace LanvaVan.MelnoFen.Lib {

	public class Map<TKey, TValue> : Dictionary<TKey, TValue> {
		private readonly Dictionary<TValue, TKey> _reverse = new Dictionary<TValue, TKey>();

		public new TValue this[TKey key] {
			get { return base[key]; }
			set {
				base[key] = value;
				_reverse[value] = key;
			}
		}

		public TKey this[TValue aValue] {
			get { return _reverse[aValue]; }
		}

		public new void Add(TKey key, TValue value) {
			base.Add(key, value);
			// A value that is already mapped makes this throw, so values must be unique as well as
			// keys.
			_reverse.Add(value, key);
		}

		public new void Clear() {
			base.Clear();
			_reverse.Clear();
		}

		public new bool Remove(TKey key) {
			TValue value;
			// The value is read before removal so that its reverse entry can be found and removed.
			TryGetValue(key,out value);
			bool r = base.Remove(key);
			if (r) {
				Trace.Assert(_reverse.Remove(value));
			}
			return r;
		}

		public bool TryGetKey(TValue value, out TKey key) {
			return _reverse.TryGetValue(value,out key);
		}
	}
}
