/*
 * Wraps a ControlList as a two-column list of INumberNameDescriptionObject items that shows number
 * and name. Add, AddRange, Remove and Clear do not touch the list directly. They enter a data
 * chain at _head, which InitializeComponent links through the deleted-object filter, the
 * changed-object update and the predicate filter to _tail, and only the _tail events change
 * _controlList. Reads, selection, checking and search go straight to _controlList. The control
 * registers itself as the list's formatter, so each cell's text comes from Format using that
 * column's format key, and the list's Changed event is relayed as this control's own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
namespace LanvaVan.MelnoFen.Lib {
    public partial class ControlListNumberNameDescriptionObject : ControlStandard, ICustomFormatter, ISimpleSearch {
        /// <summary>
        /// Column keys, used both as column names and as the format strings that Format switches
        /// on; the designer shows only the number and name columns.
        /// </summary>
        public const string COLUMN_DESCRIPTION = "description";
        public const string COLUMN_ID = "id";
        public const string COLUMN_NAME = "name";
        public const string COLUMN_NUMBER = "number";
        /// <summary>
        /// Handlers are added to and removed from the inner list's event directly; this control
        /// keeps no handler list of its own.
        /// </summary>
        public event EventHandler ItemUnSelected {
            add {
                _controlList.ItemUnSelected += value;
            }
            remove {
                _controlList.ItemUnSelected -= value;
            }
        }
        /// <summary>
        /// InitializeComponent must run first because it creates _controlList; setting Formatter
        /// afterwards replaces the null that the designer assigns.
        /// </summary>
        public ControlListNumberNameDescriptionObject() {
            this.InitializeComponent();
            _controlList.Changed += this.ControlList_Changed;
            _controlList.Formatter = this;
        }
        public bool AllowSort {
            get {
                return _controlList.AllowSort;
            }
            set {
                _controlList.AllowSort = value;
            }
        }
        /// <summary>
        /// The setter builds a new two-element array from the current first caption and the value,
        /// so captions beyond the second are dropped; e.g. {"Nummer","Name","Info"} with
        /// CaptionName = "Titel" becomes {"Nummer","Titel"}. Both caption properties index into the
        /// caption array and so need at least two captions.
        /// </summary>
        [DefaultValue("Name")]
        public string CaptionName {
            get {
                return _controlList.ColumnCaptions[1];
            }
            set {
                _controlList.ColumnCaptions = new string[] { _controlList.ColumnCaptions[0], value };
            }
        }
        /// <summary>
        /// Mirrors CaptionName for the first (number) column and keeps the current second caption.
        /// </summary>
        [DefaultValue("Nummer")]
        public string CaptionVid {
            get {
                return _controlList.ColumnCaptions[0];
            }
            set {
                _controlList.ColumnCaptions = new string[] { value, _controlList.ColumnCaptions[1] };
            }
        }
        public bool CheckBoxes {
            get {
                return _controlList.CheckBoxes;
            }
            set {
                _controlList.CheckBoxes = value;
            }
        }
        public HorizontalAlignment[] ColumnAlignments {
            get {
                return _controlList.ColumnAlignments;
            }
            set {
                _controlList.ColumnAlignments = value;
            }
        }
        public string[] ColumnCaptions {
            get {
                return _controlList.ColumnCaptions;
            }
            set {
                _controlList.ColumnCaptions = value;
            }
        }
        public int ColumnCount {
            get {
                return _controlList.ColumnCount;
            }
            set {
                _controlList.ColumnCount = value;
            }
        }
        public string[] ColumnFormats {
            get {
                return _controlList.ColumnFormats;
            }
            set {
                _controlList.ColumnFormats = value;
            }
        }
        public string[] ColumnNames {
            get {
                return _controlList.ColumnNames;
            }
            set {
                _controlList.ColumnNames = value;
            }
        }
        [DefaultValue(null)]
        public int[] ColumnWidths {
            get {
                return _controlList.ColumnWidths;
            }
            set {
                _controlList.ColumnWidths = value;
            }
        }
        public Context Context {
            get {
                return _controlList.Context;
            }
        }
        public ContextMenuStrip ContextMenuStrip {
            get {
                return _controlList.ContextMenuStrip;
            }
            set {
                _controlList.ContextMenuStrip = value;
            }
        }
        public int Count {
            get {
                return _controlList.Count;
            }
        }
        /// <summary>
        /// Assigning here replaces this control as the list's formatter, so Format stops being
        /// used; unlike SetFormatter, this setter accepts null.
        /// </summary>
        public ICustomFormatter Formatter {
            get {
                return _controlList.Formatter;
            }
            set {
                _controlList.Formatter = value;
            }
        }
        /// <summary>
        /// Write-only. A non-null delegate is wrapped so that the list's untyped callback casts
        /// each item to INumberNameDescriptionObject before calling it; null removes the indexer.
        /// </summary>
        [DefaultValue(null)]
        public ImageIndex ImageIndexer {
            set {
                if (value != null) {
                    _controlList.ImageIndexer = delegate(object obj) {
                        return value((INumberNameDescriptionObject)obj);
                    };
                } else {
                    _controlList.ImageIndexer = null;
                }
            }
        }
        public ImageList ImageList {
            get {
                return _controlList.ImageList;
            }
            set {
                _controlList.ImageList = value;
            }
        }
        [DefaultValue(false)]
        public bool MultiSelect {
            get {
                return _controlList.MultiSelect;
            }
            set {
                _controlList.MultiSelect = value;
            }
        }
        /// <summary>
        /// Held by the predicate stage of the data chain, not by the list itself.
        /// </summary>
        [DefaultValue(null)]
        public Predicate<object> PredicateFilter {
            get {
                return _predicateFilter.Predicate;
            }
            set {
                _predicateFilter.Predicate = value;
            }
        }
        /// <summary>
        /// The getter casts, so it throws if the list's selection is an object of another type; a
        /// null selection stays null.
        /// </summary>
        public INumberNameDescriptionObject Selected {
            get {
                return (INumberNameDescriptionObject)_controlList.Selected;
            }
            set {
                _controlList.Selected = value;
            }
        }
        /// <summary>
        /// Rejects an item the list already contains, then feeds it into the chain head; whether it
        /// reaches the list depends on the chain stages.
        /// </summary>
        public void Add<T>(T obj) where T : INumberNameDescriptionObject {
            Condition.ArgumentIs<T>(obj, (T o) => !Contains(o), "obj", "");
            _head.Add(obj);
        }
        /// <summary>
        /// The null check must come first because the duplicate check enumerates objects. Each item
        /// is compared only with the list's current contents, so repeats within objects itself are
        /// not caught here.
        /// </summary>
        public void AddRange<T>(IEnumerable<T> objects) where T : INumberNameDescriptionObject {
            Condition.ArgumentIsNotNull<IEnumerable<T>>(objects, "objects");
            Condition.ArgumentsAre<T>(objects, (T o) => !Contains(o), "objects", "Die Auflistung enthält bereits hinzugefügte Objekte");
            _head.Add(objects);
        }
        public void Clear() {
            _head.Clear();
        }
        public bool Contains<T>(T t) {
            return _controlList.Contains(t);
        }
        /// <summary>
        /// The list calls this for each cell with the column's format key, and the cast throws for
        /// other item types. Id text comes only from items that also implement IIdObject. Unknown
        /// keys and items without an Id give an empty string, while number, name and description
        /// are returned unchanged, possibly null.
        /// </summary>
        public string Format(string format, object arg, IFormatProvider formatProvider) {
            INumberNameDescriptionObject element = (INumberNameDescriptionObject)arg;
            switch (format) {
                case COLUMN_ID:
                    return (element is IIdObject) ? (((IIdObject)element).Id.ToString() ?? string.Empty) : string.Empty;
                case COLUMN_NUMBER:
                    return element.Number;
                case COLUMN_NAME:
                    return element.Name;
                case COLUMN_DESCRIPTION:
                    return element.Description;
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Typed callback for ImageIndexer that receives the item already cast.
        /// </summary>
        public delegate int ImageIndex(INumberNameDescriptionObject obj);
        /// <summary>
        /// The typed range variable makes this a deferred cast, so an item of the wrong type throws
        /// only when the result is enumerated.
        /// </summary>
        public IEnumerable<INumberNameDescriptionObject> GetChecked() {
            return from INumberNameDescriptionObject o in _controlList.GetChecked() select o;
        }
        public IEnumerable<INumberNameDescriptionObject> GetSelected() {
            return from INumberNameDescriptionObject o in _controlList.GetSelected() select o;
        }
        public List<T> GetValues<T>() where T : class, INumberNameDescriptionObject {
            return _controlList.GetValues<T>();
        }
        public List<INumberNameDescriptionObject> GetValues() {
            return _controlList.GetValues<INumberNameDescriptionObject>();
        }
        /// <summary>
        /// Removal also goes through the chain, so the list changes only when the tail raises
        /// ToRemove.
        /// </summary>
        public void Remove<T>(T obj) where T : INumberNameDescriptionObject {
            _head.Remove(obj);
        }
        public bool Search(string mask) {
            return _controlList.Search(mask);
        }
        public void Select(int index) {
            _controlList.Select(index);
        }
        public void SetBackColor(IEnumerable<INumberNameDescriptionObject> objs, Color color) {
            _controlList.SetBackColor(objs, color);
        }
        public void SetChecked<T>(IEnumerable<T> @checked) where T : INumberNameDescriptionObject {
            _controlList.SetChecked(@checked);
        }
        /// <summary>
        /// Unlike the Formatter setter, this rejects null; either way, this control stops
        /// formatting its own cells.
        /// </summary>
        public void SetFormatter(ICustomFormatter formatter) {
            Condition.ArgumentIsNotNull(formatter, "formatter");
            _controlList.Formatter = formatter;
        }
        /// <summary>
        /// Wraps the comparison as a comparer and registers it under the name column key for the
        /// list's sorting.
        /// </summary>
        public void SetNameComparer<T>(Comparison<T> comparison) where T : INumberNameDescriptionObject {
            _controlList.SetComparer(ControlListNumberNameDescriptionObject.COLUMN_NAME, new ComparisonComparer<T>(comparison));
        }
        public void SetNumberComparer<T>(Comparison<T> comparison) where T : INumberNameDescriptionObject {
            _controlList.SetComparer(ControlListNumberNameDescriptionObject.COLUMN_NUMBER, new ComparisonComparer<T>(comparison));
        }
        public void SetSelected<T>(IEnumerable<T> selected) where T : INumberNameDescriptionObject {
            _controlList.SetSelected(selected);
        }
        /// <summary>
        /// Left empty, so this control adds no context menu of its own.
        /// </summary>
        protected override void CreateContextMenu() {
        }
        /// <summary>
        /// The tail handlers are the only place where chain output reaches the list: single-item
        /// events use e.Obj, and ranges use e.Enumerable.
        /// </summary>
        private void _tail_ToAdd(object sender, DataChainEventArgs e) {
            _controlList.Add(e.Obj);
        }
        private void _tail_ToAddRange(object sender, DataChainEventArgs e) {
            _controlList.AddRange(e.Enumerable);
        }
        private void _tail_ToClear(object sender, EventArgs e) {
            _controlList.Clear();
        }
        private void _tail_ToRemove(object sender, DataChainEventArgs e) {
            _controlList.Remove(e.Obj);
        }
        private void _tail_ToUpdate(object sender, DataChainEventArgs e) {
            _controlList.Update(e.Obj);
        }
        /// <summary>
        /// Relays list changes as this control's own notification through the inherited OnChanged.
        /// </summary>
        private void ControlList_Changed(object sender, EventArgs e) {
            this.OnChanged();
        }
    }
}
