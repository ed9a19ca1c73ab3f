/*
 * Holds the data that context functions act on, and shows those functions as menu items on a
 * ToolStrip. Values are stored in lists keyed by Type. Every store or removal goes through
 * OnChangedCached, which raises Changed at once or, between BeginUpdate and EndUpdate, once at the
 * end. Extensions attached with AddContextFunction listen to Changed and Executed, refresh
 * themselves and report back through their own Changed. Context answers that by updating the
 * extension's menu item, the rank-group separators and the bold default item. Item order on the
 * strip follows the rank strings.
 */
namespace LanvaVan.MelnoFen.Lib {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public sealed class Context : Component {
        /// <summary>
        /// Splits a rank into a group and the rest. GetRankGroup takes the text before the first
        /// occurrence, so "edit-copy" belongs to group "edit".
        /// </summary>
        const char _RANK_SEPARATOR = '-';

        /// <summary>
        /// Set when a change happens while Updating, so that EndUpdate raises the single deferred
        /// Changed.
        /// </summary>
        bool _changedCached;
        /// <summary>
        /// The extension drawn bold and run by ExecuteDefaultFunction; ResetDefaultExtension keeps
        /// its item's font in step.
        /// </summary>
        IContextExtension _defaultExtension;
        Type _main;
        readonly List<IContextExtension> _extensions = new List<IContextExtension>();
        /// <summary>
        /// Pairs each extension with its menu item, and Item_Click also looks up from item to
        /// extension. Items stay in the map when they leave the strip, so later builds reuse them.
        /// </summary>
        readonly Map<IContextExtension, ToolStripMenuItem> _items = new Map<IContextExtension, ToolStripMenuItem>();
        /// <summary>
        /// Holds values under the type they were stored with: the generic argument for
        /// Add&lt;T&gt;, AddRange, Set&lt;T&gt; and SetRange, the runtime type for Add(object), and
        /// the given type for Set(Type, object). A key can keep an empty list after Remove.
        /// </summary>
        readonly Dictionary<Type, List<object>> _values = new Dictionary<Type, List<object>>();
        ContextFunctionCategory _category = ContextFunctionCategory.All;
        ToolStrip _toolStrip;
        /// <summary>
        /// Per-instance guard, so the static ToolStripSet event fires at most once for each
        /// Context, on its first ToolStrip assignment.
        /// </summary>
        bool _toolStripSet;
        /// <summary>
        /// Set when an extension changes during an update, so that EndUpdate rebuilds the whole
        /// strip instead of updating items one by one.
        /// </summary>
        bool _rebuildOnEndUpdate;
        IContainer components;

        public event EventHandler<TypedCancelEventArgs<IContextExtension>> BeforeAddContextFunction;

        public event EventHandler Changed;

        /// <summary>
        /// Relays the argument of each attached extension's Demand unchanged.
        /// </summary>
        public event EventHandler<TypedEventArgs<object>> Demand;

        public event EventHandler Executed;

        /// <summary>
        /// Static, so a handler receives ToolStripSet from every Context instance; the sender tells
        /// which one raised it.
        /// </summary>
        public static event EventHandler ToolStripSet;

        /// <summary>
        /// Registering with the container lets the container dispose this component. By
        /// GetRankGroup, the default function rank belongs to group "melnofen".
        /// </summary>
        public Context(IContainer container) {
            this.Category = ContextFunctionCategory.All;

            container.Add(this);

            this.InitializeComponent();

            this.RankDefaultFunction = "melnofen-edit_properties";
        }

        public Context() {
            this.Category = ContextFunctionCategory.All;

            this.InitializeComponent();

            this.RankDefaultFunction = "melnofen-edit_properties";
        }

        /// <summary>
        /// An extension shows only when its Category flags share at least one bit with this value.
        /// Changing it rebuilds the strip when one is attached.
        /// </summary>
        [DefaultValue(ContextFunctionCategory.All)]
        public ContextFunctionCategory Category {
            get {
                return this._category;
            }
            set {
                if (this._category != value) {
                    this._category = value;

                    if (this.ToolStrip != null) {
                        this.RebuildToolStrip();
                    }

                    this.OnChangedCached();
                }
            }
        }

        /// <summary>
        /// Counts distinct stored types, not values: two Add&lt;string&gt; calls give 1.
        /// </summary>
        public int Count {
            get {
                return this._values.Count;
            }
        }

        public FormStandard Form {
            get;
            set;
        }

        public Type Main {
            get {
                return this._main;
            }
            set {
                this._main = value;

                this.OnChangedCached();
            }
        }

        public string RankDefaultFunction {
            get;
            set;
        }

        /// <summary>
        /// The old strip loses its menu items and all its separators before the new one is taken.
        /// Building on the new strip happens only when an extension that already has a menu item is
        /// visible and enabled, checked before clearing. Setting null only clears.
        /// </summary>
        public ToolStrip ToolStrip {
            get {
                return this._toolStrip;
            }
            set {
                if (this._toolStrip != value) {
                    bool enabled = value != null && this._items.Keys.Any(this.IsVisibleAndEnabled);

                    if (this._toolStrip != null) {
                        this.ClearToolStrip();
                    }

                    this._toolStrip = value;

                    if (!this._toolStripSet) {
                        this._toolStripSet = true;

                        this.OnToolStripSet();
                    }

                    this.OnChangedCached();

                    if (enabled) {
                        this.BuildToolStrip();
                    }
                }
            }
        }

        /// <summary>
        /// True between a BeginUpdate that returned true and the matching EndUpdate(true).
        /// </summary>
        public bool Updating {
            get;
            private set;
        }

        public void SetControl(Control control) {
            Condition.ArgumentIsNotNull(control, "control");
        }

        void OnBeforeContextFunction(TypedCancelEventArgs<IContextExtension> args) {
            this.BeforeAddContextFunction?.Invoke(this, args);
        }

        /// <summary>
        /// Path taken by every data change. During an update it only marks the change, so EndUpdate
        /// raises Changed once.
        /// </summary>
        void OnChangedCached() {
            if (this.Updating) {
                this._changedCached = true;
            } else {
                this.OnChanged();
            }
        }

        /// <summary>
        /// CheckItemOrder runs after the handlers, because extension updates they trigger can
        /// insert or remove strip items. With no Changed subscribers, neither step runs.
        /// </summary>
        void OnChanged() {
            this._changedCached = false;

            if (this.Changed != null) {
                this.Changed(this, EventArgs.Empty);

                this.CheckItemOrder();
            }
        }

        void OnDemand(object o) {
            this.Demand?.Invoke(this, new TypedEventArgs<object>(o));
        }

        void OnExecuted() {
            this.Executed?.Invoke(this, EventArgs.Empty);
        }

        void OnToolStripSet() {
            ToolStripSet?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The sender must be an IContextExtension. During an update the change is only recorded,
        /// and EndUpdate answers it with one full rebuild. Otherwise only this extension's item is
        /// refreshed, and then separators and the default item are recomputed, since a visibility
        /// change can empty or fill a group.
        /// </summary>
        void Extension_Changed(object sender, EventArgs e) {
            if (this.Updating) {
                this._rebuildOnEndUpdate = true;
            } else {
                IContextExtension extension = (IContextExtension)sender;

                if (this.ToolStrip != null) {
                    this.UpdateMenuItem(extension);

                    this.UpdateToolStripSeparatorItems();

                    this.ResetDefaultExtension();
                }
            }
        }

        void Extension_Demand(object sender, TypedEventArgs<object> e) {
            this.OnDemand(e.Argument);
        }

        /// <summary>
        /// Maps the clicked item back to its extension. Execute then raises Executed, which
        /// ContextExtension instances answer by refreshing.
        /// </summary>
        void Item_Click(object sender, EventArgs e) {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            IContextExtension extension = this._items[item];

            this.Execute(extension);
        }

        /// <summary>
        /// Stores under the static type T, so Add&lt;object&gt;(s) files a string under object,
        /// while Add(object) below uses the runtime type. Duplicates are kept.
        /// </summary>
        public void Add<T>(T t) {
            if (t == null) {
                throw new ArgumentNullException("t");
            }

            Type type = typeof(T);

            if (this._values.ContainsKey(type)) {
                this._values[type].Add(t);
            } else {
                this._values[type] = new List<object> { t };
            }

            this.OnChangedCached();
        }

        public void Add(object o) {
            if (o == null) {
                throw new ArgumentNullException("o");
            }

            Type type = o.GetType();

            if (this._values.ContainsKey(type)) {
                this._values[type].Add(o);
            } else {
                this._values[type] = new List<object> { o };
            }

            this.OnChangedCached();
        }

        /// <summary>
        /// Except skips extensions that already have a menu item, and repeated arguments. Each
        /// remaining one can be vetoed through BeforeAddContextFunction. Accepted ones are bound to
        /// this Context, which for ContextExtension subscribes them to Changed and Executed. The
        /// strip is rebuilt once, after all are added.
        /// </summary>
        public void AddContextFunction(params IContextExtension[] extensions) {
            foreach (IContextExtension extension in extensions.Except(this._items.Keys)) {
                TypedCancelEventArgs<IContextExtension> args = new TypedCancelEventArgs<IContextExtension>(extension);

                this.OnBeforeContextFunction(args);

                if (!args.Cancel) {
                    this._extensions.Add(extension);

                    extension.Context = this;
                    extension.Changed += this.Extension_Changed;
                    extension.Demand += this.Extension_Demand;
                }
            }

            if (this.ToolStrip != null) {
                this.RebuildToolStrip();
            }
        }

        public void AddContextFunction(IEnumerable<IContextExtension> extensions) {
            this.AddContextFunction(extensions.ToArray());
        }

        /// <summary>
        /// AssertArgument rejects null, empty or null-containing sequences before anything is
        /// stored; the values are then appended under T.
        /// </summary>
        public void AddRange<T>(IEnumerable<T> ts) {
            this.AssertArgument(ts);

            Type type = typeof(T);

            if (this._values.ContainsKey(type)) {
                this._values[type].AddRange(ts.Cast<object>());
            } else {
                this._values[type] = ts.Cast<object>().ToList();
            }

            this.OnChangedCached();
        }

        /// <summary>
        /// Returns false when an update is already open, so nested callers can pass the result to
        /// EndUpdate and only the outermost call flushes.
        /// </summary>
        public bool BeginUpdate() {
            if (this.Updating) {
                return false;
            }

            this.Updating = true;

            return true;
        }

        public void Clear() {
            this._values.Clear();

            this.OnChangedCached();
        }

        /// <summary>
        /// Removes only the exact key T; values of derived types stored under their own key stay.
        /// </summary>
        public void Clear<T>() {
            Type type = typeof(T);

            this._values.Remove(type);

            this.OnChangedCached();
        }

        /// <summary>
        /// True when T is a key, even if Remove emptied its list. Otherwise every stored value is
        /// scanned for one assignable to T, so Contains&lt;object&gt;() holds once any value is
        /// stored.
        /// </summary>
        public bool Contains<T>() {
            Type type = typeof(T);

            if (!this._values.ContainsKey(type)) {
                return this._values.SelectMany(p => p.Value).Any(v => type.IsAssignableFrom(v.GetType()));
            }

            return true;
        }

        /// <summary>
        /// Throws when no update is open. Passing false, as returned by a nested BeginUpdate,
        /// leaves the update open. Changed is raised while Updating is still true, so extension
        /// changes it triggers set _rebuildOnEndUpdate and are covered by the rebuild that follows.
        /// </summary>
        public void EndUpdate(bool updating) {
            Condition.IsValidOperationIf(this.Updating, "Das Steuerelement wird nicht aktualisiert.");

            if (!updating) {
                return;
            }

            if (this._changedCached) {
                this.OnChanged();
            }

            if (this._rebuildOnEndUpdate) {
                if (this.ToolStrip != null) {
                    this.RebuildToolStrip();
                }

                this._rebuildOnEndUpdate = false;
            }

            this.Updating = false;
        }

        public void ExecuteDefaultFunction() {
            if (this._defaultExtension != null) {
                this.Execute(this._defaultExtension);
            }
        }

        /// <summary>
        /// Prefers the first value under the exact key T. Otherwise it takes the first assignable
        /// value anywhere, and First throws InvalidOperationException when there is none.
        /// </summary>
        public T Get<T>() {
            Type type = typeof(T);

            if (this._values.ContainsKey(type) && this._values[type].Any()) {
                return (T)this._values[type].First();
            }

            return this.GetAll<T>().First();
        }

        /// <summary>
        /// When T is a key, its values come first and Union drops repeats, so a value also found by
        /// the type scan appears only once. Without that key, the scan result is returned with no
        /// de-duplication.
        /// </summary>
        public IEnumerable<T> GetAll<T>() {
            Type type = typeof(T);

            if (this._values.ContainsKey(type)) {
                return this._values[type].Cast<T>().Union(this._values.SelectMany(p => p.Value).Where(v => type.IsAssignableFrom(v.GetType())).Cast<T>());
            }

            return this._values.SelectMany(p => p.Value).Where(v => type.IsAssignableFrom(v.GetType())).Cast<T>();
        }

        public IEnumerable<IContextExtension> GetContextFunctions() {
            return this._extensions.AsEnumerable();
        }

        /// <summary>
        /// Searches only the list stored under T, so a value filed under another key, for example
        /// by Add(object), is not found.
        /// </summary>
        public void Remove<T>(T t) {
            Type type = typeof(T);

            this.Remove(type, t);
        }

        /// <summary>
        /// An emptied list keeps its key, unlike in RemoveRange. Changed is raised even when
        /// nothing was removed.
        /// </summary>
        public void Remove(Type type, object t) {
            if (!type.IsAssignableFrom(t.GetType())) {
                throw new ArgumentException("t");
            }

            if (this._values.ContainsKey(type)) {
                this._values[type].Remove(t);
            }

            this.OnChangedCached();
        }

        /// <summary>
        /// Requires a key for T; otherwise the dictionary indexer throws KeyNotFoundException.
        /// Drops the key once its list is empty.
        /// </summary>
        public void RemoveRange<T>(IEnumerable<T> toRemove) {
            Type type = typeof(T);

            List<object> values = this._values[type];

            values.RemoveAll(t => toRemove.Contains((T)t));

            if (!values.Any()) {
                this._values.Remove(type);
            }

            this.OnChangedCached();
        }

        public void Set<T>(T t) {
            if (t == null) {
                throw new ArgumentNullException("t");
            }

            Type type = typeof(T);

            this.Set(type, t);
        }

        /// <summary>
        /// Replaces any values under type with this single value, which must be assignable to type.
        /// </summary>
        public void Set(Type type, object t) {
            if (t == null) {
                throw new ArgumentNullException("t");
            }

            if (!type.IsAssignableFrom(t.GetType())) {
                throw new ArgumentException("t");
            }

            this._values[type] = new List<object> { t };

            this.OnChangedCached();
        }

        /// <summary>
        /// Replaces the whole list under T once AssertArgument accepts the sequence.
        /// </summary>
        public void SetRange<T>(IEnumerable<T> ts) {
            this.AssertArgument(ts);

            Type type = typeof(T);

            this._values[type] = ts.Cast<object>().ToList();

            this.OnChangedCached();
        }

        /// <summary>
        /// Materializes the sequence to check for null, emptiness and null elements; the caller
        /// then enumerates it again to store it.
        /// </summary>
        void AssertArgument<T>(IEnumerable<T> enumerable) {
            T[] ts = enumerable?.ToArray();

            if (ts == null) {
                throw new ArgumentNullException("enumerable");
            }

            if (ts.None()) {
                throw new ArgumentException("Auflistung ist leer");
            }

            if (ts.Any(t => t == null)) {
                throw new ArgumentException("Auflistung enthält null");
            }
        }

        /// <summary>
        /// Goes in rank order, so each FindInsertionIndex call finds neighbours that are already
        /// placed.
        /// </summary>
        void BuildMenuItems() {
            foreach (IContextExtension extension in this._extensions.OrderBy(e => e.Rank)) {
                this.UpdateMenuItem(extension);
            }
        }

        void BuildToolStrip() {
            this.BuildMenuItems();

            this.UpdateToolStripSeparatorItems();
        }

        /// <summary>
        /// Needs an exact, ordinal match between the rank and RankDefaultFunction, and an enabled
        /// extension.
        /// </summary>
        bool CanBeDefault(IContextExtension contextExtension) {
            return this.RankDefaultFunction != null && this.RankDefaultFunction == contextExtension.Rank && contextExtension.Enabled;
        }

        /// <summary>
        /// Compares only consecutive visible extensions, in the order the map yields its keys. The
        /// for header compares the pair at index and index + 1, then advances, and stops at the
        /// first descending pair. Example: ranks "a-1", "b-1", "a-2" stop at "b-1" &gt; "a-2",
        /// which triggers a rebuild.
        /// </summary>
        void CheckItemOrder() {
            IContextExtension[] array = this._items.Keys.Where(e => e.Visible).ToArray();

            bool rebuild = false;

            for (int index = 0; index < array.Length - 1 && !rebuild; rebuild = Context.CompareExtensions(array[index], array[index + 1]) > 0, index++) {
            }

            if (rebuild) {
                this.RebuildToolStrip();
            }
        }

        /// <summary>
        /// Menu items leave the strip but stay in _items for reuse.
        /// </summary>
        void ClearToolStrip() {
            foreach (ToolStripMenuItem item in this._items.Values) {
                if (this._toolStrip.Items.Contains(item)) {
                    this._toolStrip.Items.Remove(item);
                }
            }

            this.RemoveToolStripSeparatorItems();
        }

        /// <summary>
        /// A null rank compares as empty, so unranked extensions sort first.
        /// </summary>
        static int CompareExtensions(IContextExtension extension1, IContextExtension extension2) {
            return (extension1.Rank ?? string.Empty).CompareTo(extension2.Rank ?? string.Empty);
        }

        ToolStripMenuItem CreateMenuItem(IContextExtension extension) {
            ToolStripMenuItem item = new ToolStripMenuItem();

            this._items.Add(extension, item);

            item.Click += this.Item_Click;

            return item;
        }

        void Execute(IContextExtension extension) {
            extension.Execute();

            this.OnExecuted();
        }

        /// <summary>
        /// Chooses among the extensions that CanBeDefault accepts; UniqueOrDefault decides which
        /// one, if any.
        /// </summary>
        IContextExtension FindDefaultExtension() {
            return this._extensions.UniqueOrDefault(this.CanBeDefault);
        }

        /// <summary>
        /// Places the item right after the nearest earlier extension in _extensions whose item is
        /// on the strip, else right before the nearest later one, else at the end. Items held in
        /// the map but absent from the strip give IndexOf -1 and are passed over. Example: with
        /// _extensions A, B, C and A's item at strip index 3, B goes to 4. Relies on
        /// RebuildToolStrip having sorted _extensions.
        /// </summary>
        int FindInsertionIndex(IContextExtension extension) {
            int index1 = -1;

            for (int index = this._extensions.IndexOf(extension) - 1; index >= 0 && index1 < 0; index--) {
                IContextExtension item = this._extensions[index];
                
                if (this.HasItem(item)) {
                    index1 = this._toolStrip.Items.IndexOf(this._items[item]);
                }
            }

            if (index1 >= 0) {
                return index1 + 1;
            }

            int index2 = -1;

            for (int index = this._extensions.IndexOf(extension) + 1; index < this._extensions.Count && index1 < 0 && index2 < 0; index++) {
                IContextExtension item = this._extensions[index];
                
                if (this.HasItem(item)) {
                    index2 = this._toolStrip.Items.IndexOf(this._items[item]);
                }
            }

            if (index2 < 0) {
                return this._toolStrip.Items.Count;
            }

            return index2;
        }

        ToolStripMenuItem GetOrCreateMenuItem(IContextExtension extension) {
            if (!this.HasItem(extension)) {
                return this.CreateMenuItem(extension);
            }

            return this._items[extension];
        }

        /// <summary>
        /// "file-open-recent" gives "file". A rank with no separator has no group and gives null.
        /// Callers pass only non-null ranks.
        /// </summary>
        static string GetRankGroup(string rank) {
            if (!rank.Contains(Context._RANK_SEPARATOR)) {
                return null;
            }

            return rank.Split(new[] { Context._RANK_SEPARATOR }).First();
        }

        /// <summary>
        /// Finds the first item on the strip, by strip position, whose rank falls in the group, or
        /// whose rank is null when group is null; the separator goes just before it. Positions are
        /// read anew on each call, so earlier separator insertions are accounted for.
        /// </summary>
        int GetSeparatorInsertionIndex(string rank) {
            List<KeyValuePair<IContextExtension, ToolStripMenuItem>> array = this._items.OrderBy(p => this.ToolStrip.Items.IndexOf(p.Value)).ToList();

            KeyValuePair<IContextExtension, ToolStripMenuItem> pair = rank.IsNull() ? array.FirstOrDefault(p => p.Key.Rank == null && this.ToolStrip.Items.Contains(p.Value)) : array.FirstOrDefault(p => p.Key.Rank != null && Context.GetRankGroup(p.Key.Rank) == rank && this.ToolStrip.Items.Contains(p.Value));

            return this.ToolStrip.Items.IndexOf(pair.Value);
        }

        bool HasItem(IContextExtension extension) {
            return this._items.ContainsKey(extension);
        }

        /// <summary>
        /// An index of 0 or below inserts nothing, so no separator is placed above the topmost
        /// item.
        /// </summary>
        void InsertSeparatorItem(string group) {
            int index = this.GetSeparatorInsertionIndex(group);

            if (index > 0) {
                this.ToolStrip.Items.Insert(index, new ToolStripSeparator {
                    Text = group
                });
            }
        }

        /// <summary>
        /// Adds one separator per rank group among the visible, enabled extensions; unranked ones
        /// are left out of the grouping.
        /// </summary>
        void InsertSeparatorItems() {
            List<IContextExtension> list = this._extensions.Where(this.IsVisibleAndEnabled).ToList();

            List<IContextExtension> array = list.Where(e => e.Rank == null).ToList();

            foreach (IGrouping<string, IContextExtension> group in list.Except(array).GroupBy(e => Context.GetRankGroup(e.Rank)).ToList()) {
                this.InsertSeparatorItem(group.Key);
            }
        }

        /// <summary>
        /// Category is a flag test: at least one bit must be shared with the Context's Category.
        /// </summary>
        bool IsVisibleAndEnabled(IContextExtension extension) {
            return extension.Visible && extension.Enabled && (extension.Category & this.Category) != 0;
        }

        /// <summary>
        /// Sorting first keeps _extensions in rank order, which BuildMenuItems and
        /// FindInsertionIndex rely on. List.Sort is not stable, so extensions with equal ranks may
        /// swap places.
        /// </summary>
        void RebuildToolStrip() {
            this._extensions.Sort(CompareExtensions);

            this.ClearToolStrip();
            this.BuildToolStrip();

            this.ResetDefaultExtension();
        }

        /// <summary>
        /// Removes every ToolStripSeparator on the strip, including any this class did not insert.
        /// ToList copies first, so the collection is not changed while it is enumerated.
        /// </summary>
        void RemoveToolStripSeparatorItems() {
            foreach (ToolStripSeparator separator in this.ToolStrip.Items.OfType<ToolStripSeparator>().ToList()) {
                this.ToolStrip.Items.Remove(separator);
            }
        }

        /// <summary>
        /// Moves the bold font from the old default item to the new one, and does nothing when the
        /// default is unchanged.
        /// </summary>
        void ResetDefaultExtension() {
            IContextExtension extension = this.FindDefaultExtension();

            if (extension == this._defaultExtension) {
                return;
            }

            if (this._defaultExtension != null) {
                this.SetFontStyle(this._defaultExtension, FontStyle.Regular);
            }

            this._defaultExtension = extension;

            if (this._defaultExtension != null) {
                this.SetFontStyle(this._defaultExtension, FontStyle.Bold);
            }
        }

        /// <summary>
        /// Skips extensions without a menu item. The new Font keeps the item's current family and
        /// size.
        /// </summary>
        void SetFontStyle(IContextExtension contextExtension, FontStyle style) {
            if (this._items.ContainsKey(contextExtension)) {
                ToolStripMenuItem item = this._items[contextExtension];

                item.Font = new Font(item.Font, style);
            }
        }

        static void UpdateItemProperties(IContextExtension extension, ToolStripMenuItem item) {
            item.Text = extension.Caption;
            item.Image = extension.Image;
            item.ShortcutKeys = extension.Shortcut;
            item.Enabled = extension.Enabled;
            item.ToolTipText = extension.ToolTip;
        }

        /// <summary>
        /// Precondition: ToolStrip is not null. A hidden or disabled extension's item only leaves
        /// the strip; it stays in the map and, when shown again, is reinserted at the position
        /// FindInsertionIndex gives.
        /// </summary>
        void UpdateMenuItem(IContextExtension extension) {
            if (this.IsVisibleAndEnabled(extension)) {
                ToolStripMenuItem item = this.GetOrCreateMenuItem(extension);

                Context.UpdateItemProperties(extension, item);

                if (!this.ToolStrip.Items.Contains(item)) {
                    this.ToolStrip.Items.Insert(this.FindInsertionIndex(extension), item);
                }
            } else if (this.HasItem(extension)) {
                ToolStripMenuItem item = this._items[extension];

                if (this.ToolStrip.Items.Contains(item)) {
                    this.ToolStrip.Items.Remove(item);
                }
            }
        }

        void UpdateToolStripSeparatorItems() {
            this.RemoveToolStripSeparatorItems();

            this.InsertSeparatorItems();
        }

        /// <summary>
        /// Discards only extensions that have a menu item; those never shown are not discarded.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }

            foreach (IContextExtension extension in this._items.Keys) {
                extension.Discard();
            }

            base.Dispose(disposing);
        }

        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
        }
    }
}
