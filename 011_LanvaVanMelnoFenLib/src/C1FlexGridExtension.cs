/*
 * Extension methods for a C1FlexGrid that add string columns, build multi-row headers from
 * semicolon-separated column captions, search cells, and save or restore column widths and order.
 * Search walks the cells that RoundTrip yields. RoundTrip goes row by row through the visible data
 * cells, starting after the current cell and wrapping round to it. A hit moves the current cell
 * and expands any collapsed parent nodes through EnsureCellIsVisible. InitCaptions and InitCaption
 * call each other: when a caption has more parts than the grid has fixed rows, InitCaption adds a
 * header row and rebuilds every column's header. Column widths are stored as strings keyed by
 * column name in a StringDictionary that Util obtains from application settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Extensions methods for instances of type <see cref="C1FlexGrid"/>.
	/// </summary>
	public static class C1FlexGridExtension
	{
		public static Column AddStringColumn(this C1FlexGrid grid, bool allowEditing, int position, int width)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			// A position of 0 or less appends the column at the end, so this method cannot insert
			// before column 0.
			var column = position > 0 ? grid.Cols.Insert(position) : grid.Cols.Add();

			column.AllowEditing = allowEditing;
			column.DataType = typeof(string);
			column.Width = width;
			column.TextAlignFixed = TextAlignEnum.LeftCenter;
			column.TextAlign = TextAlignEnum.LeftCenter;

			return column;
		}

		public static void CollapseAll(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			foreach (Node node in grid.Nodes)
			{
				Collapse(node);
			}
		}

		public static void EnsureCellIsVisible(this C1FlexGrid grid, int rowIndex, int colIndex)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			var row = grid.Rows[rowIndex];

			if (row.IsNode)
			{
				// Expands ancestors upward only while they are collapsed, and stops at the first
				// ancestor that is already expanded.
				for (var n = row.Node.Parent; n != null && n.Collapsed; n = n.Parent)
				{
					n.Collapsed = false;
				}
			}

			grid.ShowCell(rowIndex, colIndex);
		}

		[Obsolete]
		public static void ExcelExport(this C1FlexGrid grid, string title, string fileName, string tableName)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			var dlg = new SaveFileDialog
			{
				Filter = "Excel-Datei|*.xls",
				Title = title,
				FileName = Util.ToValidFileName(fileName)
			};

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				grid.SaveExcel(dlg.FileName, tableName, FileFlags.VisibleOnly | FileFlags.IncludeFixedCells | FileFlags.IncludeMergedRanges);
				Process.Start(dlg.FileName);
			}
		}

		public static string GetCaption(this C1FlexGrid grid, string columnName)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			var column = grid.Cols[columnName];
			var result = string.Empty;
			var previous = string.Empty;

			// Equal adjacent header texts, as in merged header cells, are taken once. For example,
			// fixed rows "Sales", "Sales", "Q1" give "Sales - Q1".
			for (var f = 0; f < grid.Rows.Fixed; f++)
			{
				var current = (string)column[f] ?? String.Empty;
				if (current != previous)
				{
					result = String.IsNullOrEmpty(result) ? current : result + " - " + current;
				}
				previous = current;
			}
			return result;
		}

		public static IEnumerable<string> GetColumnCaptions(this C1FlexGrid grid)
		{
			return grid.Cols.Cast<Column>().Select(c => grid.GetCaption(c.Name));
		}

		public static Dictionary<string, int> GetColumnOrder(this C1FlexGrid grid)
		{
			// Only draggable columns are recorded, mapped from name to current index.
			// SetColumnOrder reads this map back.
			return grid.Cols.Cast<Column>().Where(column => column.AllowDragging).ToDictionary(column => column.Name, column => column.Index);
		}

		public static void SetColumnOrder(this C1FlexGrid grid, Dictionary<string, int> order)
		{
			grid.BeginUpdate();

			// Moves run in ascending order of target index. BeginUpdate and EndUpdate suspend
			// repainting while the columns are moved.
			foreach (var col in order.OrderBy(pair => pair.Value))
			{
				grid.Cols[col.Key].Move(col.Value);
			}

			grid.EndUpdate();
		}

		public static IEnumerable<string> GetColumnNames(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");
			return grid.Cols.Cast<Column>().Select(column => column.Name).ToList();
		}

		public static Row GetCurrentRow(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			return grid.Rows[grid.Row];
		}

		public static T GetCurrentUserData<T>(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			var rowIndex = grid.Row;
			// The cursor is on a header row, which carries no row data. default(T) is also
			// returned below when UserData is not a T, including when it is null.
			if (rowIndex < grid.Rows.Fixed)
			{
				return default(T);
			}
			var row = grid.Rows[rowIndex];
			if (!(row.UserData is T))
			{
				return default(T);
			}
			return (T) row.UserData;
		}

		public static string GetDataDisplay(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			if (!grid.IsDataSelected())
			{
				return string.Empty;
			}
			return grid.GetDataDisplay(grid.Row, grid.Col);
		}

		public static Form GetForm(this C1FlexGrid grid, int maxIterations = 20)
		{
			Control control = grid;
			// The grid itself is never tested. At most maxIterations parent levels are climbed,
			// and null is returned if no Form is found.
			while (maxIterations-- > 0 && control != null)
			{
				control = control.Parent;
				var form = control as Form;
				if (form != null)
				{
					return form;
				}
			}
			return null;
		}

		public static IEnumerable<string> GetRowCaptions(this C1FlexGrid grid, int row)
		{
			if (grid.Cols.Fixed == 0)
			{
				return Enumerable.Empty<string>();
			}
			// Yields one string per fixed column, with null display text mapped to an empty
			// string.
			return Enumerable.Range(0, grid.Cols.Fixed).Select(col => grid.GetDataDisplay(row, col) ?? string.Empty);
		}

		public static IEnumerable<string> GetVisibleColumnNames(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");
			return grid.Cols.Cast<Column>().Where(column => column.Visible).Select(column => column.Name).ToList();
		}

		public static void InitCaption(this C1FlexGrid grid, Column column)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			// For example, caption "Year;Quarter" on a grid with one fixed row adds a header row
			// and reruns InitCaptions for every column. The recursion ends once no caption has
			// more parts than there are fixed rows.
			var captions = column.Caption.Split(';');
			if (grid.Rows.Fixed < captions.Length)
			{
				(grid.Rows[grid.Rows.Fixed - 1]).AllowMerging = true;
                grid.Rows.Add();
                grid.Rows.Fixed = captions.Length;
				grid.InitCaptions();
				return;
			}
			for (var i = 0; i < captions.Length; i++)
			{
				column[i] = captions[i];
			}
			// Header rows beyond the caption's parts get the whole Caption text. A plain caption
			// such as "Name" on a two-row header therefore fills both rows.
			if (captions.Length < grid.Rows.Fixed)
			{
				for (var i = captions.Length; i < grid.Rows.Fixed; i++)
				{
					column[i] = column.Caption;
				}
			}
		}

		public static void InitCaptions(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			grid.Rows[0].AllowMerging = true;
			foreach (Column col in grid.Cols)
			{
				grid.InitCaption(col);
			}
		}

		public static bool IsDataSelected(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			// True only when both the current row and the current column lie inside the scrollable
			// data area, outside the fixed rows and columns.
			return grid.Row >= grid.Rows.Fixed && grid.Row < grid.Rows.Count && grid.Col >= grid.Cols.Fixed && grid.Col < grid.Cols.Count;
		}

		public static bool IsDataSelected<T>(this C1FlexGrid grid)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			return grid.IsDataSelected() && grid.GetCurrentRow().UserData is T;
		}

		public static void LimitEditorTextTo(this C1FlexGrid grid, int maxLength)
		{
			Condition.ArgumentIsNotNull(grid, "grid");
			// The predicate rejects 0 as well as negative values.
			Condition.ArgumentIs(maxLength, m => m > 0, "Der Wert für die maximale Länge muss >= 0 sein.");

			var text = grid.Editor.Text;
			if (text.Length > maxLength)
			{
				grid.Editor.Text = text.Substring(0, maxLength);
			}
		}

		public static bool Print(this C1FlexGrid grid, string documentName, string header, string footer)
		{
			Condition.ArgumentIsNotNull(grid, "grid");

			try
			{
				// The Margins arguments are left, right, top and bottom. In non-metric regions
				// they are read as tenths of a millimetre and converted to display units
				// (hundredths of an inch), so 100 becomes about 39.
				var margins = new Margins(100, 100, 200, 200);
				if (!RegionInfo.CurrentRegion.IsMetric)
				{
					margins = PrinterUnitConvert.Convert(margins, PrinterUnit.TenthsOfAMillimeter, PrinterUnit.Display);
				}

				grid.PrintParameters.PrintDocument.DefaultPageSettings.Landscape = false;
				grid.PrintParameters.PrintDocument.DefaultPageSettings.Margins = margins;

				return grid.PrintGrid(documentName, PrintGridFlags.FitToPageWidth | PrintGridFlags.ShowPrintDialog, header, footer);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e);
				return false;
			}
		}

		public static IEnumerable<Point> RoundTrip(this C1FlexGrid grid)
		{
			// The start is the current cell, clamped into the data area. For example, with one
			// fixed row and the cursor on row 0, the walk starts at row 1.
			var rowStart = Math.Max(grid.Row, grid.Rows.Fixed);
			var colStart = Math.Max(grid.Col, grid.Cols.Fixed);
			var row = rowStart;
			var col = colStart;

			// An empty data area yields nothing.
			if (row >= grid.Rows.Count || col >= grid.Cols.Count)
			{
				yield break;
			}

			do
			{
				// The position advances before the first yield, so the starting cell comes last.
				// After the last column the walk moves to the first data column of the next row.
				if ((++col) >= grid.Cols.Count)
				{
					col = grid.Cols.Fixed;
					row++;
				}

				// In a do-while loop, continue jumps to the condition, so skipped hidden cells
				// still count toward reaching the start again.
				if (!grid.Cols[col].Visible)
				{
					continue;
				}
				if (row >= grid.Rows.Count)
				{
					// Past the last row the walk wraps to the first data row.
					row = grid.Rows.Fixed;
				}
				if (!grid.Rows[row].Visible)
				{
					continue;
				}
				yield return new Point(col, row);
			} while (row != rowStart || col != colStart);
		}

		public static void SaveColumnWidthSetting(this C1FlexGrid grid, Column column, string settingName, ApplicationSettingsBase settings)
		{
			var dict = Util.GetSettingsAsStringDictionary(settingName, settings);
			// The width is written in invariant culture so that int.TryParse in
			// SetColumnWidthFromSettings can read it back. settings.Save persists the change.
			dict[column.Name] = column.WidthDisplay.ToString(CultureInfo.InvariantCulture);
			settings.Save();
		}

		public static bool Search(this C1FlexGrid grid, string text)
		{
			foreach (var position in grid.RoundTrip())
			{
				var row = position.Y;
				var col = position.X;
				var value = grid.GetDataDisplay(row, col) ?? string.Empty;
				var rowCaptions = Enumerable.Range(0, grid.Cols.Fixed).Select(fixedColumn => grid.GetDataDisplay(row, fixedColumn) ?? string.Empty);
				var colCaptions = Enumerable.Range(0, grid.Rows.Fixed).Select(fixedRows => grid.GetDataDisplay(fixedRows, col) ?? string.Empty);
				// Union also drops duplicate captions.
				var fixedAreaCaptions = rowCaptions.Union(colCaptions).ToList();

				var pattern = text.ToLower();
				var hit = false;
				// A "~~" prefix switches to a prefix match on the cell's own text, ignoring the
				// header captions. Otherwise a cell matches if its text or any of its row or
				// column captions contains the pattern.
				if (pattern.StartsWith("~~"))
				{
					pattern = pattern.Remove(0, "~~".Length);
					hit = value.ToLower().StartsWith(pattern);
				}
				else
				{
					hit = value.ToLower().Contains(pattern) || fixedAreaCaptions.Any(s => s.ToLower().Contains(pattern));
				}

				if (hit)
				{
					// The pattern passed here is lower-cased and has any "~~" prefix removed.
					grid.ApplySearch(pattern, true, false, true, false);
					grid.Row = row;
					grid.Col = col;
					grid.EnsureCellIsVisible(row, col);
					return true;
				}
			}
			return false;
		}

		public static bool SearchInFixedColumns(this C1FlexGrid grid, string text)
		{
			// With no fixed columns there are no row captions to search.
			if (grid.Cols.Fixed == 0)
			{
				return false;
			}
			var row = grid.Row;
			var col = grid.Col;
			var to = row;
			// If the current row already matches, the search starts at the next row, so repeated
			// calls step from match to match. On the last row it starts again from the first data
			// row.
			if (grid.GetRowCaptions(row).Select(c => c.ToLower()).Any(c => c.Contains(text.ToLower())) && row < grid.Rows.Count - 1)
			{
				to++;
			}
			else if (row == grid.Rows.Count - 1)
			{
				to = grid.Rows.Fixed;
			}

			if (SearchInRowsForward(text, to, grid.Rows.Count - 1, grid, col))
			{
				return true;
			}
			// A second pass wraps round to the rows above the current one.
			if (row > grid.Rows.Fixed + 1 && SearchInRowsForward(text, grid.Rows.Fixed, row - 1, grid, col))
			{
				return true;
			}
			return false;
		}

		private static void Collapse(Node node)
		{
			node.Collapsed = true;
			foreach (Node child in node.Nodes)
			{
				Collapse(child);
			}
		}

		private static bool SearchInRowsForward(string text, int rowBegin, int rowEnd, C1FlexGrid grid, int col)
		{
			var pattern = text.ToLower();
			for (var row = rowBegin; row <= rowEnd; row ++)
			{
				// Only row captions are compared. On a hit the row moves and the column stays as
				// given.
				var captions = grid.GetRowCaptions(row).Select(c => c.ToLower());
				if (captions.Any(c => c.Contains(pattern)))
				{
					grid.Row = row;
					grid.Col = col;
					grid.EnsureCellIsVisible(row, col);
					return true;
				}
			}
			return false;
		}

		public static void SelectAll(this C1FlexGrid grid)
		{
			// The selection anchor is the first data row and column 0.
			grid.Row = grid.Rows.Fixed;
			grid.Col = 0;
			grid.RowSel = grid.Rows.Count - grid.Rows.Fixed;
			grid.ColSel = grid.Cols.Count - 1;
		}

		public static void SetColumnWidthsFromSettings(this C1FlexGrid grid, string settingName, ApplicationSettingsBase settings)
		{
			var dict = Util.GetSettingsAsStringDictionary(settingName, settings);
			foreach (Column col in grid.Cols)
			{
				col.SetColumnWidthFromSettings(dict);
			}
		}

		private static void SetColumnWidthFromSettings(this Column col, StringDictionary settings)
		{
			int width;
			// A missing entry or one that is not an integer leaves the width unchanged.
			if (settings.ContainsKey(col.Name) && int.TryParse(settings[col.Name], out width))
			{
				col.WidthDisplay = width;
			}
		}

		public static void SetVisibleColumnsByName(this C1FlexGrid grid, ICollection<string> visible, ICollection<string> toggable)
		{
			Condition.ArgumentIsNotNull(grid, "grid");
			Condition.ArgumentIsNotNull(visible, "visible");
			Condition.ArgumentIsNotNull(toggable, "toggable");

			foreach (var col in toggable)
			{
				// Only columns named in toggable change; all others keep their visibility. A
				// column shown with zero width gets the default size so that it actually appears.
				grid.Cols[col].Visible = visible.Contains(col);
				if (grid.Cols[col].Visible && grid.Cols[col].WidthDisplay == 0)
				{
					grid.Cols[col].WidthDisplay = grid.Cols.DefaultSize;
				}
			}
		}

		public static void TryProcessControlA(this C1FlexGrid grid, KeyEventArgs e)
		{
			// Handles Ctrl+A.
			if (e.KeyCode == Keys.A && e.Control)
			{
				grid.SelectAll();
			}
		}
	}
}
