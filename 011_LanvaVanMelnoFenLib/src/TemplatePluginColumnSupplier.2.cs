using System;
using MelnoFen.Kernel.Classes;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib {
	/// <summary>
	/// Implements additional <see cref="StubColumn"/> for a specific type of object.
	/// </summary>
	/// <typeparam name="T">the type of the objects that this column supplier handles</typeparam>
	public abstract class TemplatePluginColumnSupplier<T> : TemplatePluginColumnSupplier {

		public sealed override bool Handle(Type type) {

			if (type == null) {
				throw new ArgumentNullException("type");
			}

			// Also accepts subtypes of T, so the cast in GetColumnValue holds after Handle has
			// passed.
			return typeof(T).IsAssignableFrom(type);
		}

		protected sealed override object GetColumnValue(string columnName, object o) {
			return GetColumnValue(columnName, (T)o);
		}

		/// <summary>
		/// Retrieves the value of a specified column in a given object.
		/// </summary>
		/// <param name="columnName">the name of the column</param>
		/// <param name="t">the object for which the value should be received</param>
		/// <returns>the value of the specified column</returns>
		protected abstract object GetColumnValue(string columnName, T t);

		/// <summary>
		/// The comparison receives the row objects of type T, not the displayed values.
		/// </summary>
		protected void AddColumn<TDisplay>(string name, string caption, HorizontalAlignment alignment,Comparison<T> comparison) {
			AddColumn<TDisplay,T>(name,caption,alignment,comparison);
		}
	}
}
