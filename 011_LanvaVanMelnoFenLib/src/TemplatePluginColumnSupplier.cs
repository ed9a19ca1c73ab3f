using System;
using System.Collections.Generic;
using System.Linq;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Attributes;
using LanvaVan.MelnoFen.Lib;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib {
	/// <summary>
	/// Implements additional <see cref="StubColumn"/> for a given types of objects.
	/// </summary>
	public abstract class TemplatePluginColumnSupplier : Plugin, IPluginColumnSupplier {

		private readonly List<IColumnDefinition> _columns = new List<IColumnDefinition>();

		protected TemplatePluginColumnSupplier() {
			// By default each supplier gets a distinct name from its full type name.
			this.Name = this.GetType().FullName;
		}
		
		public IColumnDefinition[] Columns {
			// Returns a copy, so callers cannot change the registered column list.
			get { return _columns.ToArray(); }
		}

		public string Name {
			get;
			protected set;
		}

		public object GetValue(IColumnDefinition definition, object obj) {

			if (definition == null) {
				throw new ArgumentNullException("definition");
			}

			// Only definitions created by this supplier are accepted, compared by reference
			// equality of the list.
			if ( ! _columns.Contains(definition)) {
				throw new ArgumentException("! Contains","definition");
			}

			if (obj == null) {
				throw new ArgumentNullException("obj");
			}

			if ( ! Handle(obj.GetType())) {
				throw new ArgumentException("! Handle","obj");
			}

			object value = GetColumnValue(definition.ColumnName, obj);

			// Null is always allowed; any other value must match the display type declared in
			// AddColumn.
			if (value != null && !definition.ColumnType.IsInstanceOfType(value)) {
				throw new InvalidCastException(String.Format("Values in column {0} must be of type {1}", definition.ColumnName, definition.ColumnType));
			}

			return value;
		}

		/// <summary>
		/// Determines whether the specified type is supported.
		/// </summary>
		/// <param name="type">the type to check for support</param>
		/// <returns><c>true</c> if the type is supported; otherwise <c>false</c></returns>
		public abstract bool Handle(Type type);

		/// <summary>
		/// Retrieves the value of a specified column for a given object.
		/// </summary>
		/// <param name="columnName">the name of the column</param>
		/// <param name="o">the object for which the value should be received</param>
		/// <returns>the value of the specified column</returns>
		protected abstract object GetColumnValue(string columnName, object o);

		protected void AddColumn<T>(string name, string caption, HorizontalAlignment alignment) {
			AddColumn<T, object>(name, caption, alignment, null);
		}

		protected void AddColumn<TDisplay, TCompare>(string name, string caption, HorizontalAlignment alignment, Comparison<TCompare> comparison) {

			if (name == null) {
				throw new ArgumentNullException("name");
			}

			if (caption == null) {
				throw new ArgumentNullException("caption");
			}

			// Column names must be unique within a supplier, because GetColumnValue selects by
			// name.
			if (_columns.Any(c => c.ColumnName == name)) {
				throw new ArgumentException("duplicate column name", "name");
			}

			_columns.Add(new ColumnDefinition(this, name, caption, typeof(TDisplay), alignment) {
				Comparison = Generalize(comparison)
			});
		}

		/// <summary>
		/// Treats null as smaller than any date, so nulls sort first in ascending order.
		/// </summary>
		protected static Int32 Compare(DateTime? x, DateTime? y) {

			if (!x.HasValue && !y.HasValue) {
				return 0;
			}

			if (!x.HasValue) {
				return -1;
			}

			if (!y.HasValue) {
				return 1;
			}

			return x.Value.CompareTo(y.Value);
		}

		/// <summary>
		/// Wraps a typed comparison so that it can compare untyped column values; a value of the
		/// wrong type throws InvalidCastException when compared.
		/// </summary>
		private static Comparison<Object> Generalize<T>(Comparison<T> comparison) {

			if (comparison == null) {
				return null;
			} else {
				return (x, y) => comparison((T)x, (T)y);
			}
		}
	}
}
