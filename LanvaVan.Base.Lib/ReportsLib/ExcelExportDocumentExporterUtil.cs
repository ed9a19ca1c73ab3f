/*
 * Picks the report columns that are visible and support document export. Each such column exports
 * the document of every given accounting circle into the export directory, and the returned paths
 * are collected per column and circle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;

namespace LanvaVan.Base.ReportsLib
{
    /// <summary>
    /// Legt beim Export die Belege der Buchungskreise neben der Excel-Datei ab, für jede sichtbare
    /// Spalte, die das kann.
    /// </summary>
    public class ExcelExportDocumentExporterUtil
    {
        private readonly Dictionary<string, ReportColumnProxy> _dynamicColumns;
        private readonly string[] _visibleColumns;

        public ExcelExportDocumentExporterUtil(Dictionary<string, ReportColumnProxy> dynamicColumns, string[] visibleColumns)
        {
            _dynamicColumns = dynamicColumns;
            _visibleColumns = visibleColumns;
        }

        public bool IsDocumentExportRequested()
        {
            return GetRequestedColumns().Any();
        }

        public DocumentExportResult ExportDocuemnts(AccountingCircle[] circles, string exportDirectory, Form owner)
        {
            var result = new DocumentExportResult();
            foreach (var column in GetRequestedColumns())
            {
                foreach (var circle in circles)
                {
                    // A null path is stored as well; GetFile then returns null, so the Excel
                    // writer falls back to the column's value.
                    result.Add(column, circle, column.ExportDocument(circle, exportDirectory));
                }
            }
            return result;
        }

        private IEnumerable<ReportColumnProxy> GetRequestedColumns()
        {
            // Visibility is checked by the dictionary key, so the keys must be the same column
            // names that visibleColumns holds.
            return _dynamicColumns.Where(c => c.Value.SupportDocumentExport && _visibleColumns.Contains(c.Key)).Select(c => c.Value);
        }
    }
}
