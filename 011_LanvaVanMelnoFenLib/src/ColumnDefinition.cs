/*
 * Holds a column's fixed name, caption, type and alignment, and forwards value lookups to its
 * supplier. It passes itself along, so one supplier can serve several columns and tell them apart.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Eine Spalte, deren Werte der liefernde <see cref="IColumnSupplier"/> bestimmt. </summary>
    public class ColumnDefinition : IColumnDefinition
    {
        private readonly IColumnSupplier _supplier;

        public ColumnDefinition(IColumnSupplier supplier, string name, string caption, Type type, HorizontalAlignment alignment)
        {
            Condition.ArgumentIsNotNull(supplier, nameof(supplier));
            _supplier = supplier;
            ColumnName = name;
            ColumnCaption = caption;
            ColumnType = type;
            ColumnAlignment = alignment;
        }

        public string ColumnName { get; }

        public string ColumnCaption { get; }

        public Type ColumnType { get; }

        public HorizontalAlignment ColumnAlignment { get; }

        /// <summary>
        /// Optional; when it stays null, ControlListViewTable sorts this column with the default
        /// comparer.
        /// </summary>
        public Comparison<object> Comparison { get; set; }

        public object GetValue(object obj)
        {
            return _supplier.GetValue(this, obj);
        }
    }
}
