using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportsLib.Properties;
using LanvaVan.MelnoFen.Lib;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace LanvaVan.Base.ReportsLib
{
    /// <summary>
    /// Basis der Excel-Exporte der Auswertungen: Spalten nach den Spalten der Tabelle im Fenster,
    /// Kopfzeilen mit den Angaben der Auswertung, Summenformeln und Beträge im Format der
    /// Standardbuchungsstelle.
    /// </summary>
    public abstract class ExcelExporterBase : ExcelExporterRoot
    {
        private const int _WIDTH_DYNAMIC_COLUMN = 20;

        private readonly string _currencyFormat;

        protected ExcelExporterBase(IAccountingUnit defaultAccountingUnit)
        {
            _currencyFormat = Util.GetCurrencyFormat(defaultAccountingUnit.NumberFormatInfo);
        }

        /// <summary> Die Namen aller Spalten der Tabelle, in ihrer Reihenfolge. </summary>
        public string[] Columns { get; set; } = new string[0];

        /// <summary> Die Namen der sichtbaren Spalten der Tabelle. </summary>
        public string[] VisibleColumns { get; set; } = new string[0];

        public bool IsVisibleColumn(string columnName)
        {
            return VisibleColumns.Contains(columnName);
        }

        /// <summary> Eine Zeile mit den Überschriften der Spalten ab column; gibt die Zeile zurück. </summary>
        protected int WriteHeaderRowColumns(int column, string[] captions)
        {
            WriteStrings(column, captions);
            SetStyleColumnHeader();
            return CurrentRowIndex++;
        }

        /// <summary> Eine Kopfzeile "Beschriftung: Wert"; der Wert steht in der Spalte rechts daneben. </summary>
        protected void WriteDetailRow(int column, string caption, string value)
        {
            WriteStrings(column, caption + ":", value);
            Worksheet.Cells[CurrentRowIndex, column].Style.Font.Bold = true;
            CurrentRowIndex++;
        }

        protected void WriteDetailRowAccountingUnit(int column, IAccountingUnit accountingUnit)
        {
            if (accountingUnit != null)
            {
                WriteDetailRow(column, Resources.DisplayNameAccountingUnit, accountingUnit.ToString());
            }
        }

        protected void WriteDetailRowAssessment(int column, Assessment assessment)
        {
            if (assessment != null)
            {
                WriteDetailRow(column, Resources.DisplayNameAssessment, assessment.ToString());
            }
        }

        protected void WriteDetailRowMandatoryClient(int column, IMandatoryClient mandatoryClient)
        {
            if (mandatoryClient != null)
            {
                WriteDetailRow(column, Resources.DisplayNameMandatoryClient, mandatoryClient.ToString());
            }
        }

        protected void WriteDetailRowPeriod(int column, DateTime begin, DateTime end)
        {
            WriteDetailRow(column, Resources.DisplayNamePeriod, $"{begin:dd.MM.yyyy} - {end:dd.MM.yyyy}");
        }

        protected void WriteDetailRowTransactionData(int column, TransactionDataEnum transactionData)
        {
            WriteDetailRow(column, Resources.DisplayNameTransactionData, transactionData.ToDisplayName());
        }

        protected void WriteCurrencies(int column, params decimal[] values)
        {
            WriteNumbers(column, values);
            SetCurrencyFormat(CurrentRowIndex, column, CurrentRowIndex, column + values.Length - 1);
        }

        protected void WriteDecimals(int column, params decimal[] values)
        {
            WriteNumbers(column, values);
        }

        /// <summary> Schreibt den Text umbrochen, wenn die Spalte der Tabelle sichtbar ist. </summary>
        protected void WriteStringWrapIfVisible(int column, string columnName, string text)
        {
            if (IsVisibleColumn(columnName))
            {
                WriteStringsWrapText(column, text);
            }
        }

        /// <summary> Der Wert einer Spalte eines anderen Plugins, oder der Pfad des dafür abgelegten Belegs. </summary>
        protected void WriteDynamicColumn(string columnName, int column, ReportColumnProxy proxy, AccountingCircle circle, DocumentExportResult documentExportResult)
        {
            var file = documentExportResult?.GetFile(proxy, circle);
            Worksheet.Cells[CurrentRowIndex, column].Value = file ?? proxy.GetValue(circle)?.ToString();
            if (file != null)
            {
                Worksheet.Cells[CurrentRowIndex, column].Hyperlink = new Uri(file, UriKind.RelativeOrAbsolute);
            }
        }

        /// <summary> Die Gliederungsebene einer Zeile mit Detaildaten. </summary>
        protected void SetOutlineLevel(int column, int outlineLevel, bool collapsed)
        {
            SetOutlineLevel(column, outlineLevel, collapsed, true);
        }

        /// <summary> In (row, column) die Summe von sumColumn über firstRow bis lastRow, für die Zeilen, deren Spalte 1 criterion enthält. </summary>
        protected void WriteSumIfFormula(int row, int column, int firstRow, int lastRow, int criterion, int sumColumn)
        {
            Worksheet.Cells[row, column].Formula = GetSumIf(firstRow, lastRow, criterion, sumColumn);
            SetCurrencyFormat(row, column, row, column);
        }

        /// <summary> In columns Spalten ab column die Summen der rows Zeilen unter row, deren Spalte 1 criterion enthält. </summary>
        protected void WriteSumIfFormulas(int row, int column, int criterion, int rows, int columns)
        {
            WriteSumIfFormulas(row, column, row + 1, row + rows, criterion, columns);
        }

        /// <summary>
        /// Wie <see cref="WriteSumIfFormulas(int,int,int,int,int)"/>, über die Zeilen zwischen der Zeile
        /// rows Zeilen über row (etwa der Kopfzeile der Gruppe, die selbst nicht mitzählt, weil sie auf
        /// diese Summe verweisen kann) und row.
        /// </summary>
        protected void WriteSumIfFormulasBottom(int row, int column, int criterion, int rows, int columns)
        {
            WriteSumIfFormulas(row, column, row - rows + 1, row - 1, criterion, columns);
        }

        /// <summary> In (row, column) der Überhang von A über B, sonst 0. </summary>
        protected void WriteDiffFormulaPositiveOnly(int row, int column, int rowA, int columnA, int rowB, int columnB)
        {
            Worksheet.Cells[row, column].Formula = $"MAX(0,{ExcelCellBase.GetAddress(rowA, columnA)}-{ExcelCellBase.GetAddress(rowB, columnB)})";
        }

        /// <summary> In (row, column) die Summe von sumColumn über fromRow bis toRow. </summary>
        protected void WriteSumRowFormula(int row, int column, int sumColumn, int fromRow, int toRow)
        {
            Worksheet.Cells[row, column].Formula = $"SUM({ExcelCellBase.GetAddress(fromRow, sumColumn, toRow, sumColumn)})";
            SetCurrencyFormat(row, column, row, column);
        }

        protected void MergeH(int row, int fromColumn, int toColumn)
        {
            Worksheet.Cells[row, fromColumn, row, toColumn].Merge = true;
        }

        protected void MergeV(int fromRow, int toRow, int column)
        {
            Worksheet.Cells[fromRow, column, toRow, column].Merge = true;
            Worksheet.Cells[fromRow, column].Style.VerticalAlignment = ExcelVerticalAlignment.Center;
        }

        /// <summary> Beim Drucken stehen die Zeilen 1 bis row oben auf jeder Seite. </summary>
        protected void RepeatRowsUntil(int row)
        {
            Worksheet.PrinterSettings.RepeatRows = new ExcelAddress($"$1:${row}");
        }

        protected void SetColor(int row, Color color)
        {
            Worksheet.Row(row).Style.Fill.PatternType = ExcelFillStyle.Solid;
            Worksheet.Row(row).Style.Fill.BackgroundColor.SetColor(color);
        }

        protected void SetCurrencyFormat(int fromRow, int fromColumn, int toRow, int toColumn)
        {
            SetFormat(fromRow, fromColumn, toRow, toColumn, _currencyFormat);
        }

        protected void FormatItalic(int fromRow, int fromColumn, int toRow, int toColumn)
        {
            Worksheet.Cells[fromRow, fromColumn, toRow, toColumn].Style.Font.Italic = true;
        }

        /// <summary> Blendet ab firstColumn jede Spalte aus, deren Eintrag false ist. </summary>
        protected void SetColumnVisibility(int firstColumn, bool[] visible)
        {
            for (var i = 0; i < visible.Length; i++)
            {
                Worksheet.Column(firstColumn + i).Hidden = !visible[i];
            }
        }

        protected void SetColumnsWidthDynamicColumns(int firstColumn, Dictionary<string, ReportColumnProxy> dynamicColumns)
        {
            for (var i = 0; i < dynamicColumns.Count; i++)
            {
                SetColumnWidth(firstColumn + i, _WIDTH_DYNAMIC_COLUMN);
            }
        }

        private static string GetSumIf(int firstRow, int lastRow, int criterion, int sumColumn)
        {
            return $"SUMIF({ExcelCellBase.GetAddress(firstRow, 1, lastRow, 1, true)},{criterion},{ExcelCellBase.GetAddress(firstRow, sumColumn, lastRow, sumColumn)})";
        }

        private void WriteNumbers(int column, decimal[] values)
        {
            for (var i = 0; i < values.Length; i++)
            {
                Worksheet.Cells[CurrentRowIndex, column + i].Value = values[i];
            }
        }

        private void WriteSumIfFormulas(int row, int column, int firstRow, int lastRow, int criterion, int columns)
        {
            for (var c = column; c < column + columns; c++)
            {
                Worksheet.Cells[row, c].Formula = GetSumIf(firstRow, lastRow, criterion, c);
            }
            SetCurrencyFormat(row, column, row, column + columns - 1);
        }
    }
}
