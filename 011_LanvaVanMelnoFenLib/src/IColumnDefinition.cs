/*
 * Describes table columns. A definition gives a name, caption, value type, alignment, a value
 * getter and an ordering Comparison, and a supplier names a set of definitions, reads values
 * through them and tells which types it handles.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IColumnDefinition
    {
        #region Properties

        string ColumnName { get; }

        string ColumnCaption { get; }

        Type ColumnType { get; }

        HorizontalAlignment ColumnAlignment { get; }

        #endregion Properties

        #region Methods

        object GetValue(object obj);

        Comparison<object> Comparison { get; }

        #endregion Methods
    }

    public interface IColumnSupplier
    {
        #region Properties

        string Name { get; }

        IColumnDefinition[] Columns { get; }

        #endregion Properties

        #region Methods

        object GetValue(IColumnDefinition definition, object obj);

        bool Handle(Type type);

        #endregion Methods
    }
}
