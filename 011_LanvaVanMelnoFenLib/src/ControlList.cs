/*
 * Shows arbitrary objects as rows of a virtual-mode details ListView, with one column per
 * ColumnSetting stored in each header's Tag. The objects live in _sortedList in display order.
 * ListViewItems are built on demand in RetrieveVirtualItem and cached in _items, while _checked
 * holds check state for objects that have no item yet. Add, AddRange, Update and column clicks
 * only set _needsSort; the sort itself runs with _comparison, built by CreateComparer, on the next
 * item retrieval. Selection is mirrored in _selectedIndex and pushed into Context by
 * UpdateContext, with OnChanged reporting changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using System.Windows.Forms;

using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
	public partial class ControlList : ControlStandard, ISimpleSearch
	{
		#region ColumnSetting

		/// <summary>
		/// Per-column settings kept in ColumnHeader.Tag. Every column added by the ColumnCount
		/// setter gets one, and GetSetting casts the Tag back to this type.
		/// </summary>
		internal class ColumnSetting
		{
			public string Caption { get; set; }
			/// <summary>
			/// When set, CreateComparer sorts with this comparer instead of comparing formatted
			/// text.
			/// </summary>
			public IComparer Comparer { get; set; }
			/// <summary>
			/// Format string handed to the formatter or to IFormattable.ToString by Format; null or
			/// empty means plain ToString.
			/// </summary>
			public string Format { get; set; }
			public IFormatProvider Provider { get; set; }		
		}

		#endregion

		#region DelegatingStringComparer

		/// <summary>
		/// Compares two objects by the strings the Format delegate returns, with null strings
		/// treated as empty. For example, null against "a" compares "" with "a" and gives a
		/// negative result.
		/// </summary>
		internal class DelegatingStringComparer : IComparer
		{
			public DelegatingStringComparer(Func<object, string> format)
			{
				Condition.ArgumentIsNotNull(format, "format");

				Format = format;
			}


			public Func<object, string> Format { get; }

			public int Compare(object x, object y)
			{
				return (Format(x) ?? string.Empty).CompareTo(Format(y) ?? string.Empty);
			}
		}

		#endregion

		#region Delegates

		public delegate int ImageIndex(object obj);

		#endregion


		/// <summary>
		/// Pixel width, measured from an item's left edge, inside which IsCheckBoxClick treats a
		/// click as a click on the check box.
		/// </summary>
		private const int _WIDTH_CHECKBOX = 20;

		/// <summary>
		/// Checked objects, including those without a cached ListViewItem. GetOrCreateListViewItem
		/// reads this list to give a new item its initial check state.
		/// </summary>
		private readonly List<object> _checked = new List<object>();
		/// <summary>
		/// Cache of rows keyed by data object. It is filled by GetOrCreateListViewItem, replaced
		/// per entry in Update when the texts change, and emptied by Clear.
		/// </summary>
		private readonly Dictionary<object, ListViewItem> _items = new Dictionary<object, ListViewItem>();
		/// <summary>
		/// Back colors set by SetBackColor. In RetrieveVirtualItem they take precedence over the
		/// alternating row color.
		/// </summary>
		private readonly Dictionary<object, Color> _customizedBackColors = new Dictionary<object, Color>();
		/// <summary>
		/// The data in display order: virtual row i is _sortedList[i], and VirtualListSize is kept
		/// equal to its count.
		/// </summary>
		private readonly List<object> _sortedList = new List<object>();

		/// <summary>
		/// Event, welches ausgelöst wird, wenn das aktuell ausgewählte
		/// Element in der Liste deselektiert wird.
		/// </summary>
		public event EventHandler ItemUnSelected;


		private bool _allowSort = true;
		/// <summary>
		/// Stays null while no column exists, and Sort then leaves the order untouched.
		/// </summary>
		private Comparison<object> _comparison;
		private ICustomFormatter _formatter;
		/// <summary>
		/// Item whose check box was clicked while it was unselected. GetSelectedIndex returns its
		/// index once and then clears it.
		/// </summary>
		private ListViewItem _lastSelectedItemByClickCheckBox;
		/// <summary>
		/// Consumed by the next RetrieveVirtualItem, so several additions cause only one sort.
		/// </summary>
		private bool _needsSort;
		private string _orderingColumn;
		private bool _reverseOrdering;

		/// <summary>
		/// Index into _sortedList of the first selected row, or -1 for none.
		/// </summary>
		private int _selectedIndex = -1;


		public ControlList()
		{
			InitializeComponent();
		}


		#region Properties

		public override bool AllowDrop
		{
			get => _listView.AllowDrop;

			set => _listView.AllowDrop = value;
		}

		public bool AllowSort
		{
			get
			{
				return _allowSort;
			}

			set
			{
				// Captions are refreshed only on a change, because the sort arrow is shown only
				// while sorting is allowed.
				if (value != _allowSort)
				{					
					_allowSort = value;

					UpdateColumnCaptions();
				}
			}
		}

		public bool CheckBoxes
		{
			get => _listView.CheckBoxes;

			// WORKAROUND: Check/Uncheck wird normalerweise für die Items
			// ohne das Eregnis ListView.ItemChecked aufgerufen. In Mono
			// gibt es dieses Ereignis scheinbar sogar gar nicht. Workaround
			// ist das de und Aktivieren der VirtualMode, wodurch das Ereigenis
			// scheinbar überall richtig ausgelöst wird.
			set
			{
				_listView.VirtualMode = false;
				_listView.CheckBoxes = value;
				_listView.VirtualMode = true;
			}
		}

		[DefaultValue(null)]
		public HorizontalAlignment[] ColumnAlignments
		{
			get
			{
				return _listView.Columns.OfType<ColumnHeader>().Select(h => h.TextAlign).ToArray();
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Resizing first guarantees that Columns[x] exists for every x. Surplus columns
				// are dropped and new ones get default settings; the other column array setters
				// follow the same pattern.
				ColumnCount = value.Length;

				for (var x = 0; x < value.Length; x++)
				{
					_listView.Columns[x].TextAlign = value[x];
				}
			}
		}

		[DefaultValue(null)]
		public string[] ColumnCaptions
		{
			get
			{
				return _listView.Columns.OfType<ColumnHeader>().Select(h => GetSetting(h).Caption).ToArray();
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				ColumnCount = value.Length;

				for (var x = 0; x < value.Length; x++)
				{
					GetSetting(_listView.Columns[x]).Caption = value[x];
				}

				UpdateColumnCaptions();
			}
		}

		[DefaultValue(0)]
		public int ColumnCount
		{
			get => _listView.Columns.Count;

			set
			{
				if (value < 0)
				{
					throw new ArgumentException(Resources.ExceptionMessageValueMustBePositive, "value");
				}

				while (value < ColumnCount)
				{
					_listView.Columns.RemoveAt(_listView.Columns.Count - 1);
				}

				while (value > ColumnCount)
				{
					// New columns are named by their position. Growing from 2 to 4 columns adds
					// "Column3" and "Column4", each with its own empty ColumnSetting.
					var columnName = "Column" + (ColumnCount + 1);

					_listView.Columns.Add(columnName, columnName).Tag = new ColumnSetting();
				}

				// If the ordering column was removed or none was set, ordering falls back to the
				// first column. With zero columns, ordering and comparison are cleared instead.
				if (_orderingColumn == null ||
					 ! ContainsColumn(_orderingColumn))
				{
					if (value > 0)
					{
						OrderingColumn = _listView.Columns[0].Name;
					}
					else
					{
						_orderingColumn = null;
						_comparison = null;

						UpdateColumnCaptions();
					}
				}
			}
		}

		[DefaultValue(null)]
		public string[] ColumnFormats
		{
			get
			{
				return _listView.Columns.OfType<ColumnHeader>().Select(h => GetSetting(h).Format).ToArray();
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				ColumnCount = value.Length;

				for (var x = 0; x < value.Length; x++)
				{
					GetSetting(_listView.Columns[x]).Format = value[x];
				}
			}
		}

		[DefaultValue(null)]
		public string[] ColumnNames
		{
			get
			{
				return _listView.Columns.OfType<ColumnHeader>().Select(h => h.Name).ToArray();
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Names must be non-empty and unique, because ordering, comparers and providers
				// look columns up by name.
				if (value.Any(string.IsNullOrEmpty))
				{
					throw new ArgumentException(Resources.ExceptionMessageNamesMustBeAssigned, "value");
				}

				if (value.Distinct().Count() != value.Length)
				{
					throw new ArgumentException(Resources.ExceptionMessageNamesMustBeUnique, "value");
				}

				ColumnCount = value.Length;

				for (var x = 0; x < value.Length; x++)
				{
					_listView.Columns[x].Name = value[x];
				}
			}
		}

		[DefaultValue(null)]
		public int[] ColumnWidths
		{
			get
			{
				return _listView.Columns.OfType<ColumnHeader>().Select(h => h.Width).ToArray();
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Widths below -1 are rejected; -1 lets the ListView size the column to its
				// content.
				if (value.Any(i => i < -1))
				{
					throw new ArgumentException("Als Breiten sind nur positive Werte oder -1 zulässig", "value");
				}

				ColumnCount = value.Length;

				for (var x = 0; x < value.Length; x++)
				{
					_listView.Columns[x].Width = value[x];
				}
			}
		}

		/// <summary>
		/// Anzahl der Objekte.
		/// </summary>
		public int Count
		{
			get
			{
				return _sortedList.Count;
			}
		}

		public ICustomFormatter Formatter
		{
			get
			{
				return _formatter;
			}

			set
			{
				// Repaints because Format reads the formatter when it builds item texts and sort
				// keys.
				if (!ReferenceEquals(value, _formatter))
				{
					_formatter = value;
					_listView.Refresh();
				}
			}
		}

		/// <summary>
		/// ImageList für die Visualisierung von Bildern. Es kann auch nur eine einfache Delegate
		/// angegeben werden, die für ein Datenobjekt ein Index in der Liste zurückgibt. Ist die Delegate
		/// nicht angegeben wird für jedes Datenobjekt der Index 0 verwendet.
		/// </summary>
		[DefaultValue(null)]
		public ImageIndex ImageIndexer { private get; set; }

		/// <summary>
		/// ImageList für die grafische Darstellung
		/// </summary>
		public ImageList ImageList
		{
			get => _listView.SmallImageList;

			set => _listView.SmallImageList = value;
		}

		[DefaultValue(false)]
		public bool MultiSelect
		{
			get
			{
				return _listView.MultiSelect;
			}

			set
			{
				_listView.MultiSelect = value;
			}
		}

		/// <summary>
		/// Name der Spalte, nach welcher sortiert wird.
		/// </summary>
		[DefaultValue(null)]
		public string OrderingColumn
		{
			get
			{
				return _orderingColumn;
			}

			set
			{
				// The value must name an existing column; null is rejected by ContainsColumn.
				if ( ! ContainsColumn(value))
				{
					throw new ArgumentException(Resources.ExceptionMessageColumnDoesNotExit, "value");
				}

				if (value != _orderingColumn)
				{
					_orderingColumn = value;

					// Rebuilds the comparison for the new column. The rows are re-sorted only once
					// _needsSort is set, as the column click does.
					CreateComparer();
					UpdateColumnCaptions();
				}
			}
		}

		/// <summary>
		/// Nicht gesetzt falls Liste aufsteigend sortiert wird.
		/// </summary>
		[DefaultValue(false)]
		public bool ReverseOrdering
		{
			get
			{
				return _reverseOrdering;
			}

			set
			{
				if (value != _reverseOrdering)
				{
					_reverseOrdering = value;

					CreateComparer();
					UpdateColumnCaptions();
				}
			}
		}

		/// <summary>
		/// Derzeit ausgewähltes Objekt.
		/// </summary>
		public object Selected
		{
			get
			{
				// Returns null while nothing is selected.
				return _selectedIndex < 0 ? null : _sortedList[_selectedIndex];
			}

			set
			{
				if (value != null && ! Contains(value))
				{
					throw new ArgumentException("!Contains", "value");
				}

				// The comparison is by reference; null passes -1 to Select, which clears the
				// selection.
				if (value != Selected)
				{
					Select(value == null ? -1 : _sortedList.IndexOf(value));
				}
			}
		}

		#endregion


		#region Public

		/// <summary>
		/// Fügt ein Element an der Liste hinzu.
		/// </summary>
		public void Add(object obj)
		{
			// Duplicates are rejected, with equality as List.Contains defines it. The new object
			// is placed in sorted position only when the next item retrieval runs Sort.
			Condition.ArgumentIs(obj, o => ! Contains(o), "obj", "Contains");
			
			_sortedList.Add(obj);
			_needsSort = true;

			// Growing VirtualListSize makes the ListView request rows, and that triggers the
			// pending sort.
			_listView.VirtualListSize = _sortedList.Count;
		}

		/// <summary>
		/// Checked Elemente in der Liste hinzu.
		/// </summary>
		public void AddChecked(IEnumerable objects)
		{
			Condition.ArgumentIsNotNull(objects, "objects");
			Condition.ArgumentsAre(objects.Cast<object>(), Contains, "objects", "Alle Objekte müssen enthalten sein");

			// Only objects that already have a cached item are checked here and recorded in
			// _checked; the other objects are left as they are.
			foreach (var obj in objects)
			{
				if (_items.ContainsKey(obj))
				{					
					_items[obj].Checked = true;

					if ( ! _checked.Contains(obj))
					{
						_checked.Add(obj);
					}
				}
			}
		}

		/// <summary>
		/// Fügt Gruppe von Elementen an der Liste hinzu.
		/// </summary>
		public void AddRange(IEnumerable objects)
		{
			Condition.ArgumentIsNotNull(objects, "objects");
			Condition.ArgumentsAre(objects.Cast<object>(), o => ! Contains(o), "objects", "Die Auflistung enthält bereits hinzugefügte Objekte");
			// Besides rejecting objects already in the list, the input must not contain the same
			// object twice, or the list would hold duplicates.
			Condition.ArgumentsAreDistinct(objects.Cast<object>(), "objects", "Die Auflistung enthält doppelte Objektidentitäten");

			_listView.SuspendLayout();
			_sortedList.AddRange(objects.Cast<object>());
			_needsSort = true;

			_listView.VirtualListSize = _sortedList.Count;
			_listView.ResumeLayout();
		}

		/// <summary>
		/// Unterbindet automatische Update Vorgänge, bis EndUpdate aufgerufen wird.
		/// </summary>
		public override void BeginUpdate()
		{
			base.BeginUpdate();

			_listView.BeginUpdate();
		}

		/// <summary>
		/// Löscht den Inhalt der Liste.
		/// </summary>
		public void Clear()
		{
			// Resets all row state and the context. It neither raises OnChanged nor clears
			// _needsSort.
			_selectedIndex = -1;

			_sortedList.Clear();
			_checked.Clear();
			_items.Clear();
			_listView.VirtualListSize = 0;
			_customizedBackColors.Clear();

			Context.Clear();
		}

		/// <summary>
		/// Prüft ob <paramref name="obj" /> in der Liste enthalten ist.
		/// </summary>
		public bool Contains(object obj)
		{
			Condition.ArgumentIsNotNull(obj, "obj");
			return _sortedList.Contains(obj);
		}

		/// <summary>
		/// Prüft ob Spalte mit angegebenen Name existiert.
		/// </summary>
		public bool ContainsColumn(string columnName)
		{
			Condition.ArgumentIsNotNull(columnName, "columnName");
			return _listView.Columns.ContainsKey(columnName);
		}

		/// <summary>
		/// Aktualisiert Darstellung der Liste.
		/// </summary>
		public override void EndUpdate()
		{
			_listView.EndUpdate();

			// Clamps a selection that the bulk change left past the end. For example, with 5 rows
			// and row 4 selected, removing two rows gives size 3 and Select(2). An emptied list
			// gives Select(-1).
			if (_selectedIndex >= _listView.VirtualListSize)
			{
				Select(_listView.VirtualListSize - 1);
			}
			else
			{
				UpdateContext();
			}

			base.EndUpdate();
		}

		/// <summary>
		/// Liefert derzeit angehakte Elemente.
		/// </summary>
		public IEnumerable GetChecked()
		{
			// Checked cached items, plus entries of _checked that have no item yet. Union drops
			// objects that appear in both.
			return _items.Where(i => i.Value.Checked).Select(i => i.Key).Union(_checked.Where(o => ! _items.ContainsKey(o)));
		}

		/// <summary>
		/// Liefert derzeit ausgewählte Elemente.
		/// </summary>
		public IEnumerable GetSelected()
		{
			var result = new ArrayList();

			// In virtual mode, SelectedIndices are row positions, and they map directly into
			// _sortedList.
			foreach (int index in _listView.SelectedIndices)
			{
				result.Add(_sortedList[index]);
			}

			return result;
		}

		/// <summary>
		/// Liefert vom angegebenen Typ alle Objekte, die sich in der Liste befinden.
		/// </summary>
		public List<T> GetValues<T>()
		{
			return _sortedList.OfType<T>().ToList();
		}

		/// <summary>
		/// Entfernt Objekt aus der Liste.
		/// </summary>
		public void Remove(object obj)
		{
			Condition.ArgumentIs(obj, Contains, "obj", "!Contains");

			_sortedList.Remove(obj);

			if (_items.ContainsKey(obj))
			{
				_items.Remove(obj);
			}

			// Setting VirtualListSize is wrapped so that any exception it throws is ignored and
			// Remove continues.
			try
			{
				_listView.VirtualListSize = _sortedList.Count;
			}
			catch
			{
			}

			// While not updating, a selection that pointed at the removed last row moves to the
			// new last row. For example, with 3 rows and row 2 selected, removing it gives size 2
			// and Select(1).
			if ( ! Updating)
			{
				if (_selectedIndex == _listView.VirtualListSize)
				{
					Select(_listView.VirtualListSize - 1);
				}
				else
				{
					UpdateContext();
				}

				OnChanged();
			}
		}

		/// <summary>
		/// Checked Elemente aus der Liste entfernen.
		/// </summary>
		public void RemoveChecked(IEnumerable objects)
		{
			Condition.ArgumentIsNotNull(objects, "objects");
			Condition.ArgumentsAre(objects.Cast<object>(), Contains, "objects", "Alle Objekte müssen enthalten sein");

			foreach (var obj in objects)
			{
				if (_items.ContainsKey(obj))
				{
					_items[obj].Checked = false;

					if (_checked.Contains(obj))
					{
						_checked.Remove(obj);
					}
				}
			}
		}

		/// <summary>
		/// Sucht Eintrag anhand der gegebenen Maske.
		/// </summary>
		public bool Search(string mask)
		{
            if (_listView.Items.Count > 0)
            { 
                // In virtual mode, FindItemWithText raises SearchForVirtualItem, so matching is
                // done by Matches: a case-insensitive substring test over all column texts.
                var startIndex = Math.Max(_selectedIndex, 0);
                var next = _listView.FindItemWithText(mask, true, startIndex);

                if (next != null)
                {
                    Select(next.Index);

                    return true;
                }
            }

			return false;
		}

		/// <summary>
		/// Wählt Element der Liste anhand des Index aus.
		/// </summary>
		public void Select(int index)
		{
			// Valid indices range from -1, meaning no selection, to Count - 1.
			if (index < -1 || index >= Count)
			{
				throw new IndexOutOfRangeException("Der Index muss zwischen -1 und Count - 1 liegen");
			}

			if (index != _selectedIndex)
			{
				if (index == -1)
				{
					SetSelectedIndices();
				}
				else
				{
					SetSelectedIndices(index);
					// SetSelectedIndices has already stored the index in _selectedIndex, so that
					// row is scrolled into view.
					_listView.EnsureVisible(_selectedIndex);
				}
			}
		}

		public void SelectAll()
		{
			if ( ! _listView.MultiSelect)
			{
				throw new InvalidOperationException("! MultiSelect");
			}

			var index = 0;
			// The counter inside the projection yields 0 to Count - 1, one index per object.
			var indices = _sortedList.Select(p => index++).ToArray();

			SetSelectedIndices(indices);

			_listView.Refresh();

			OnChanged();
		}

		/// <summary>
		/// Aktiviert bzw. deaktiviert die CheckBoxen für die angegebenen
		/// Objekte in der Liste. Falls die Objekte nicht enthalten sind, wird
		/// eine Exception geworfen.
		/// </summary>
		public void SetChecked(IEnumerable toSetChecked)
		{
			Condition.ArgumentIsNotNull(toSetChecked, "toSetChecked");
			Condition.ArgumentsAre(toSetChecked.Cast<object>(), Contains, "toSetChecked", "Alle Objekte müssen enthalten sein");

			foreach (var pair in _items)
			{
				// Sets every cached item's state from the given set. Replacing _checked afterwards
				// lets objects without items pick up the state when their items are created.
				pair.Value.Checked = toSetChecked.Cast<object>().ToList().Contains(pair.Key);
			}

			_checked.Clear();
			_checked.AddRange(toSetChecked.Cast<object>());
			_listView.Refresh();
		}

		/// <summary>
		/// Setzt für die Spalte mit dem angegebenen Namen einen Vergleichsalgorithmus, welcher
		/// für das Sortieren verwendet wird.
		/// </summary>
		public void SetComparer(string columnName, IComparer comparer)
		{
			Condition.ArgumentIs(columnName, ContainsColumn, "columnName");

			GetSetting(_listView.Columns[columnName]).Comparer = comparer;

			// Rebuilds the comparison only if this column orders the list. Rows are re-sorted only
			// when _needsSort is next set.
			if (columnName == _orderingColumn)
			{
				CreateComparer();
			}
		}

		/// <summary>
		/// Setzt für die Spalte mit dem angegebenen Namen einen FormatProvider, welcher
		/// für die Visualisier benutzt wird.
		/// </summary>
		public void SetFormatProvider(string columnName, IFormatProvider provider)
		{
			Condition.ArgumentIs(columnName, ContainsColumn, "columnName");

			GetSetting(_listView.Columns[columnName]).Provider = provider;
		}

		/// <summary>
		/// Setzt derzeit ausgewählte Elemente.
		/// </summary>
		public void SetSelected(IEnumerable selected)
		{
			Condition.IsValidOperationIf(MultiSelect);
			Condition.ArgumentIsNotNull(selected, "selected");
			Condition.ArgumentsAre(selected.Cast<object>(), Contains, "selected", "Alle Objekte müssen enthalten sein");

			// Duplicate indices are removed; the first object given becomes _selectedIndex.
			SetSelectedIndices(selected.Cast<object>().Select(o =>_sortedList.IndexOf(o)).Distinct().ToArray());
		}

		/// <summary>
		/// Aktuallisiert Element in der Liste.
		/// </summary>
		public void Update(object obj)
		{
			Condition.ArgumentIs(obj, Contains, "obj");

			// A cached item is rebuilt only when its texts differ, and it keeps its check state.
			// Objects without a cached item get fresh texts on retrieval anyway.
			if (_items.ContainsKey(obj))
			{
				var oldValues = _items[obj].SubItems.OfType<ListViewItem.ListViewSubItem>().Select(item => item.Text);
				var newValues = GetItems(obj);

				if ( ! oldValues.SequenceEqual(newValues))
				{
					_items[obj] = new ListViewItem(newValues) { Tag = obj, Checked = _items[obj].Checked, ImageIndex = GetImageIndex(obj) };
				}
			}
						
			_needsSort = true;
			_listView.Refresh();
		}

		/// <summary>
		/// RSetzt Hintergrundfarbe der Zeile in der Liste auf die angegebene Farbe.
		/// </summary>
		public void SetBackColor(IEnumerable<object> objs, Color color)
		{
			Condition.ArgumentsAre(objs, Contains, "objs");

			foreach (var obj in objs)
			{
				if (_customizedBackColors.ContainsKey(obj))
				{
					_customizedBackColors[obj] = color;
				}
				else
				{
					_customizedBackColors.Add(obj, color);
				}
			}

			_listView.Refresh();
		}

		#endregion


		#region ListView Events

		private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			var header = _listView.Columns[e.Column];

			// Clicking the ordering column flips the direction. Clicking another column first
			// resets to ascending and then switches the column, so the final comparer is the new
			// column's ascending one.
			if (header.Name == _orderingColumn)
			{
				ReverseOrdering = ! ReverseOrdering;
			}
			else
			{
				ReverseOrdering = false;
				OrderingColumn = header.Name;
			}

			UpdateColumnCaptions();

			_needsSort = true;
			_listView.Refresh();
		}

		private void ListView_DoubleClick(object sender, EventArgs e)
		{
			Context.ExecuteDefaultFunction();
		}

		private void ListView_DragDrop(object sender, DragEventArgs e)
		{
			OnDragDrop(e);
		}
		
		private void _listView_DragEnter(object sender, DragEventArgs e)
		{
			OnDragEnter(e);
		}
		
		private void _listView_DragLeave(object sender, EventArgs e)
		{
			OnDragLeave(e);
		}
		
		private void ListView_DragOver(object sender, DragEventArgs e)
		{
			OnDragOver(e);
		}

		private void ListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
		}

		private void ListView_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;

			// WORKAROUND: Im Mono kann die CheckBox im Item nicht so dargestellt werden
			// wie sie ist. Hier ändern wir bei Bedarf den Checked-Wert im Items temporär,
			// wodurch sie korrekt dr+gestellt wird. Siehe auch die entsprechende Property
			// CheckBoxes.
			if (_listView.CheckBoxes && ! e.Item.Checked)
			{
				e.Item.Checked = true;
				e.Item.Checked = false;
			}
		}

		private void ListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			OnGiveFeedback(e);
		}

		private void ListView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			if (e.Button != MouseButtons.Left ||
				 ! GetSelected().Cast<object>().Any())
				return;

			// The drag data holds the selection under its ArrayList type and the dragged object
			// under its own runtime type, so a drop target can ask for either.
			var dataObject = new DataObject();

			dataObject.SetData(GetSelected().GetType(), GetSelected());
			dataObject.SetData(((ListViewItem)(e.Item)).Tag.GetType(), ((ListViewItem)(e.Item)).Tag);

			_listView.DoDragDrop(dataObject, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
		}

		private void ListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+A selects all only when MultiSelect is on. Space toggles the first selected
			// row's check box. OnKeyDown is raised in every case.
			if (e.Control && e.KeyCode == Keys.A && _listView.MultiSelect)
			{
				SelectAll();
				e.Handled = true;
			}
			// ACHTUNG: Space als Taste bei gedrückten Strg handeln wir extra ("Gehe zu Zeile"),
			// Die Mono Runtime ist hier in sich inkonsistent.
			else if (e.KeyCode == Keys.Space && _listView.CheckBoxes)
			{
				CheckUncheckSelectedItems();
				e.Handled = true;
			}

			OnKeyDown(e);
		}

		private void ListView_KeyPress(object sender, KeyPressEventArgs e)
		{
			OnKeyPress(e);
		}

		private void ListView_MouseClick(object sender, MouseEventArgs e)
		{
			HandleMouseClick(e);
		}

		private void ListView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			HandleMouseClick(e);
		}

		private void ListView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			OnQueryContinueDrag(e);
		}

		private void ListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// Sorting before the index lookup ensures that e.ItemIndex refers to the sorted order.
			if (_needsSort)
			{
				_needsSort = false;

				Sort();
			}

			var obj = _sortedList[e.ItemIndex];

            e.Item = GetOrCreateListViewItem(obj);

            if (_customizedBackColors.ContainsKey(obj))
            {
                e.Item.BackColor = _customizedBackColors[obj];
            }
            else
            {
                e.Item.SetAlternateColor(e.ItemIndex);
            }
		}

		private void ListView_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
		{
			var count = _sortedList.Count;

			// -1 tells the ListView that nothing matched.
			e.Index = -1;

			// Scans the rows after StartIndex and wraps around, leaving out the start row itself.
			// For example, with count 5 and StartIndex 3 it checks rows 4, 0, 1 and 2.
			for (var offset = 1; offset < count; offset++)
			{
				var searchIndex = (e.StartIndex + offset) % count;

				if (Matches(_sortedList[searchIndex], e.Text ?? string.Empty))
				{
					e.Index = searchIndex;
					return;
				}
			}
		}

		private void ListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			var selectedIndex = GetSelectedIndex();

			// ACHTUNG: Falls der Anwender eine Auswahl aufgehoben hat und das Select-Element keine
			// Multi-Select Funktionalität unterstützt, deaktivieren wir die Zeile für die weitere
			// Verwendung. Damit kann der Anwender kurzzeitig seine Verarbeitung unterbrechen und
			// in den Editier-Modus schalten, ohne direkt neue Ereignisse zu versenden.
			// Aus dem gleichen Grund wird der Kontext nicht entfernt.
			if (_selectedIndex >= 0 &&
				 selectedIndex < 0)
			{
				OnItemUnselected();
			}
			else if (selectedIndex != _selectedIndex)
			{
				_selectedIndex = selectedIndex;

				UpdateContext();
				OnChanged();
			}
		}

		#endregion

		#region Private

		private void CheckUncheckSelectedItems()
		{
			if (_listView.SelectedIndices.Count > 0)
			{
				// Items[index] in virtual mode goes through RetrieveVirtualItem and therefore
				// returns the cached item.
				InvertCheck(_listView.Items[_listView.SelectedIndices[0]]);
			}
		}

		private void CreateComparer()
		{
			// Requires _orderingColumn to name an existing column.
			var header = _listView.Columns[_orderingColumn];
			var setting = GetSetting(header);
			Comparison<object> comparison;

			if (setting.Comparer != null)
			{
				comparison = setting.Comparer.Compare;
			}
			else
			{
				// Without a column comparer, rows are ordered by their formatted text using
				// culture-sensitive string.Compare.
				comparison = (x,y) => string.Compare(Format(setting, x), Format(setting, y));
			}

			// Descending order negates each result; a result of 1 becomes -1.
			_comparison = _reverseOrdering ? (x,y) => -comparison(x,y) : comparison;
		}

		private string Format(ColumnSetting info, object o)
		{
			// The format string goes to the formatter when one is set, else to
			// IFormattable.ToString; in all other cases plain ToString is used. For example,
			// format "N2" on 3.5 with no formatter gives "3.50" under the provider's or current
			// culture.
			if ( ! string.IsNullOrEmpty(info.Format))
			{
				if (_formatter != null)
				{
					return _formatter.Format(info.Format, o, info.Provider);
				}

				if (o is IFormattable)
				{
					return ((IFormattable)o).ToString(info.Format, info.Provider);
				}
			}

			return o.ToString();
		}

		private int GetImageIndex(object obj)
		{
			// Defaults to image 0 when no indexer is set.
			return ImageIndexer?.Invoke(obj) ?? 0;
		}

		private string[] GetItems(object o)
		{
			var result = new List<string>();

			// Produces one text per column, in column order, which matches the ListViewItem
			// sub-items.
			foreach (ColumnHeader header in _listView.Columns)
			{
				var info = GetSetting(header);

				result.Add(Format(info, o));
			}

			return result.ToArray();
		}

		private ListViewItem GetOrCreateListViewItem(object obj)
		{
			if (_items.ContainsKey(obj))
			{
				return _items[obj];
			}

			var item = new ListViewItem(GetItems(obj))
				{
					Tag = obj,
					Checked = _checked.Contains(obj),
					ImageIndex = GetImageIndex(obj)
				};

			_items.Add(obj, item);

			return item;
		}

		private int GetSelectedIndex()
		{
			// Returns -1 when nothing is selected. Otherwise a row whose check box was just
			// clicked takes precedence over the first selected index.
			if (_listView.SelectedIndices.Count <= 0) return -1;

			if (_lastSelectedItemByClickCheckBox != null)
			{
				var index = _lastSelectedItemByClickCheckBox.Index;
				_lastSelectedItemByClickCheckBox = null;

				return index;
			}

			return _listView.SelectedIndices[0];
		}

		private ColumnSetting GetSetting(ColumnHeader header)
		{
			return (ColumnSetting)header.Tag;
		}

		private void HandleMouseClick(MouseEventArgs e)
		{

			if ( ! IsCheckBoxClick(e))
			{
				return;
			}

			// IsCheckBoxClick returns false when no item is under the cursor, since the lifted
			// comparison with null is false. So item is never null here.
			var item = _listView.GetItemAt(e.X, e.Y);

			InvertCheck(item);
		}

		private void InvertCheck(ListViewItem item)
		{
			// Invalidate repaints the row with its new state. If the item is part of a
			// multi-selection, every selected row takes the same state.
			item.Checked = ! item.Checked;
			_listView.Invalidate(item.Bounds);

			if (_listView.MultiSelect &&
				 item.Selected)
			{
				SetCheckForSelectedItems(item.Checked);
			}

			// Selecting an unselected item raises SelectedIndexChanged. The remembered item makes
			// GetSelectedIndex report this row instead of SelectedIndices[0].
			if ( ! item.Selected)
			{
				_lastSelectedItemByClickCheckBox = item;
				item.Selected = true;
			}
			else
			{
				OnChanged();
			}
		}

		private bool IsCheckBoxClick(MouseEventArgs e)
		{
			if ( ! _listView.CheckBoxes) return false;

			var item = _listView.GetItemAt(e.X, e.Y);
			var x = e.X;
			// For an item whose left edge is at 0, clicks with X below 20 count as check box
			// clicks.
			var y = item?.Bounds.Left + _WIDTH_CHECKBOX;

			return x < y;
		}
		
		private bool Matches(object o, string text)
		{
			foreach (var value in GetItems(o))
			{
				// The match is case-insensitive and can hit anywhere in the text.
				if ((value ?? string.Empty).ToLower().Contains(text.ToLower()))
				{
					return true;
				}
			}

			return false;
		}

		private void OnItemUnselected()
		{
			ItemUnSelected?.Invoke(this, EventArgs.Empty);
		}

		private void SetCheckForSelectedItems(bool check)
		{
			foreach (int index in _listView.SelectedIndices)
			{
				var item = _listView.Items[index];

				if (item.Checked != check)
				{
					item.Checked = check;
					_listView.Invalidate(item.Bounds);
				}
			}
		}

		private void SetSelectedIndices(params int[] indices)
		{
			// Detaching the handler keeps programmatic selection from running
			// ListView_SelectedIndexChanged. OnChanged is then raised once after the handler is
			// reattached.
			_listView.SelectedIndexChanged -= ListView_SelectedIndexChanged;

			_selectedIndex = indices.Length == 0 ? -1 : indices[0];

			_listView.SelectedIndices.Clear();

			foreach (int index in indices)
			{
				_listView.SelectedIndices.Add(index);
				// The focus ends on the last index given.
				_listView.FocusedItem = _listView.Items[index];
			}

			UpdateContext();

			_listView.SelectedIndexChanged += ListView_SelectedIndexChanged;

			OnChanged();
		}

		private void Sort()
		{
			if (_comparison != null &&  AllowSort)
			{
				// The selected object is kept across the sort. Afterward, Selected compares it
				// with the object now at the old index and reselects it at its new position.
				var selected = Selected;

				_sortedList.Sort(_comparison);

				Selected = selected;
			}
		}
		
		private void UpdateCaption(ColumnHeader header)
		{
			var caption = GetSetting(header).Caption;

			if (header.Name == _orderingColumn &&  AllowSort)
			{
				// The arrow marks the sort direction on the ordering column only.
				caption = caption + " " + (_reverseOrdering ? Resources.ArrowDown : Resources.ArrowUp);
			}

			if (header.Text != caption)
			{
				header.Text = caption;
			}
		}

		private void UpdateColumnCaptions()
		{
			foreach (ColumnHeader header in _listView.Columns)
			{
				UpdateCaption(header);
			}
		}

		private void UpdateContext()
		{
			// Context changes are batched between BeginUpdate and EndUpdate, using the returned
			// flag. Main receives the runtime type of the selected object, and Set receives the
			// object itself.
			var flag = Context.BeginUpdate();

			if (_selectedIndex < 0)
			{
				Context.Clear();
			}
			else
			{
				var type = _sortedList[_selectedIndex].GetType();

				Context.Main = type;
				Context.Set(_sortedList[_selectedIndex]);
			}

			Context.EndUpdate(flag);																				
		}

		#endregion
	}
}
