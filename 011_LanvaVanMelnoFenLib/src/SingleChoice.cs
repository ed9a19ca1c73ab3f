/*
 * Holds a list of options and at most one selected option, raising SelectedChanged each time the
 * selection is set and OptionsChanged each time the options are replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib {
	public class SingleChoice<T> where T : class {
		protected readonly List<T> _options = new List<T>();
		private T _selected;

		public SingleChoice() {
		}

		public SingleChoice(IEnumerable<T> options) {
			_options.AddRange(options);
		}

		public event EventHandler SelectedChanged;

		public event EventHandler OptionsChanged;

		public T Selected {
			get {
				return _selected;
			}
			set {
				// Null clears the selection, and a value that is not among the options throws.
				if (value != null && !_options.Contains(value)) {
					throw new ArgumentException();
				}
				_selected = value;
				OnSelectedChanged();
			}
		}

		public List<T> Options {
			get {
				// Returns a copy, so changes to the returned list don't affect the options.
				return new List<T>(_options);
			}
			set {
				_options.Clear();
				if (value != null) {
					_options.AddRange(value);
				}
				// A selection that is missing from the new options is cleared without raising
				// SelectedChanged.
				if (!_options.Contains(_selected)) {
					_selected = null;
				}
				OnOptionsChanged();
			}
		}

		protected void OnSelectedChanged() {
			if (SelectedChanged != null) {
				SelectedChanged(this, EventArgs.Empty);
			}
		}

		protected void OnOptionsChanged() {
			if (OptionsChanged != null) {
				OptionsChanged(this, EventArgs.Empty);
			}
		}

		public bool Contains(T option) {
			return _options.Contains(option);
		}
	}
}
