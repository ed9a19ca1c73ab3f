/*
 * Adds report columns supplied through ReportColumnProxy to a C1FlexGrid and fills their cells for
 * one circle per grid row.
 */
using System.Collections.Generic;
using C1.Win.C1FlexGrid;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die Spalten anderer Plugins in der Tabelle einer Auswertung. </summary>
    public static class C1FlexGridReportExtension
    {
        public static Column AddColumn(this C1FlexGrid grid, ReportColumnProxy proxy)
        {
            var column = grid.Cols.Add();
            // The grid index makes the name unique, e.g. the column at index 5 becomes
            // ColumnDynamic5.
            column.Name = "ColumnDynamic" + column.Index;
            column.Caption = proxy.Caption;
            grid.InitCaption(column);
            return column;
        }

        public static void SetDataDynamicColumns(this C1FlexGrid grid, Dictionary<Column, ReportColumnProxy> columns, int row, AccountingCircle circle)
        {
            foreach (var column in columns)
            {
                // Each column is addressed by its own index, so the map must hold columns of this
                // grid.
                grid.SetData(row, column.Key.Index, column.Value.GetValue(circle));
            }
        }
    }
}
