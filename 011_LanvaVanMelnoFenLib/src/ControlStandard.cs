using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Standardsteuerelement.
    /// </summary>
    public class ControlStandard : UserControl, INotifyPropertyChanged
    {
        #region Fields (5)
        private const int _DEFAULT_LABEL_WIDTH = 104;
        private bool _changedCached;
        private IContainer components;
        private Context _context;
        private readonly Dictionary<string, object> _propertyValues = new Dictionary<string, object>();
        #endregion Fields

        #region Constructors (1)
        /// <summary>
        /// Standardkonstruktor.
        /// </summary>
        public ControlStandard()
        {
            InitializeComponent();
            AutoCreateMenuForContext = true;
            // InitializeComponent must run first because it creates _context; subscribing any
            // earlier would throw.
            _context.Demand += _context_Demand;
            // Raised from the base constructor, so handlers see the control before any derived
            // constructor has run.
            OnControlStandardCreated(this);
            // Menu creation is put off until Load so that menus assigned after construction are
            // taken into account.
            Load += ControlStandard_Load;
        }
        #endregion Constructors

        #region Delegates and Events (3)

        // Events (3) 

        /// <summary>
        /// Ereignis, das immer ausgelöst wird, wenn der Wert einer Eigenschaft des Steuerelements geändert wird.
        /// </summary>
        public event EventHandler Changed;
        /// <summary>
        /// Ereignis, das ausgelöst wird, wenn ein Typ an den Kontext angefordert wird, der nicht vorhanden ist, oder wenn die Pruefung zeigt, dass nicht alle Voraussetzungen fuer die Ausfuehrung der mit diesem Steuerelement verbundenen Funktionen erfuellt sind.
        /// Kann in einer abgeleiteten Klasse genutzt werden, um durch Aufruf der Methode Set<T>(T t) noch weitere Objekte ueber den Context an den Aufrufer zu melden.
        /// </summary>
        public event EventHandler<TypedEventArgs<object>> Demand;
        /// <summary>
        /// Tritt auf, wenn ein Eigenschaftswert geändert wird.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Delegates and Events

        #region Delegates and Events (1)

        // Events (1) 

        /// <summary>
        /// Tritt auf, wenn ein Steuerelement vom Typ <see cref="ControlStandard"/> erstellt wurde.
        /// </summary>
        public static event EventHandler ControlStandardCreated;
        #endregion Delegates and Events

        #region Properties (7)
        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob automatisch ein Kontextmenü erstellt werden soll, oder legt diesen fest.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AutoCreateMenuForContext { get; set; }
        /// <summary>
        /// Ruft den Kontext ab, in dem das Steuerelement arbeitet.
        /// </summary>
        public Context Context
        {
            get => _context;
            protected set => _context = value;
        }
        /// <summary>
        /// Ruft die Kategorie der im Kontext behandelten Funktionen ab oder legt diese fest.
        /// </summary>
        [DefaultValue(ContextFunctionCategory.All)]
        public ContextFunctionCategory ContextCategory
        {
            // Without a context the category reads as None and assignments are ignored.
            get => _context?.Category ?? ContextFunctionCategory.None;
            set
            {
                if (_context != null)
                    _context.Category = value;
            }
        }
        /// <summary>
        /// Ruft den Haupttyp ab, der im Kontext behandelt wird, oder legt diesen fest.
        /// </summary>
        public Type ContextMain
        {
            get => _context?.Main;
            set
            {
                if (_context != null)
                    _context.Main = value;
            }
        }
        /// <summary>
        /// Ruft das standardmäßige Kontextmenü ab, das angezeigt werden soll, wenn kein Kontextmenü zugewiesen wurde.
        /// </summary>
        [DefaultValue("null")]
        [Category("Behavior")]
        [Description("Standardkontextmenü")]
        public ContextMenuStrip DefaultContextMenuStrip { get; set; }
        /// <summary>
        /// Ruft die Breite der Beschriftung eines Eingabefelds ab oder legt diese fest.
        /// </summary>
        [DefaultValue(_DEFAULT_LABEL_WIDTH)]
        [Category("Appearance")]
        public int LabelWidth
        {
            // Taken from column 0 of the first direct TableLayoutPanel; 104 when there is none.
            // The float width is truncated to int.
            get => GetTableLayoutPanels().FirstOrDefault().GetIfNotNull(p => (int)p.ColumnStyles[0].Width, _DEFAULT_LABEL_WIDTH);
            set
            {
                // Zero is allowed; only negative widths are rejected.
                if (value < 0)
                    throw new ArgumentOutOfRangeException(nameof(value), "Negative Werte sind unzulässig.");
                SetLabelWidthIncludeNestedControls(value);
            }
        }
        /// <summary>
        /// Ruft einen Wert ab, der angibt, ob das Steuerelement gerade aktualisiert wird.
        /// </summary>
        public bool Updating { get; private set; }
        #endregion Properties

        #region Methods (12)
        // Public Methods (2) 

        /// <summary>
        /// Kennzeichnet den Beginn des Aktualisierungsvorgangs.
        /// </summary>
        public virtual void BeginUpdate()
        {
            // Update blocks do not nest; the context update is only started if one is not already
            // running.
            if (Updating)
                throw new InvalidOperationException("Das Steuerelement wird bereits aktualisiert.");
            Updating = true;
            if (!Context.Updating)
                Context.BeginUpdate();
        }
        /// <summary>
        /// Kennzeichnet das Ende des Aktualisierungsvorgangs.
        /// </summary>
        public virtual void EndUpdate()
        {
            if (!Updating)
                throw new InvalidOperationException("Das Steuerelement wird nicht aktualisiert.");
            // Ends the context's update if it is still open, before the control leaves update
            // mode.
            if (Context.Updating)
                Context.EndUpdate(true);
            // Updating is cleared before OnChanged so the cached change is raised instead of being
            // cached again.
            Updating = false;
            if (_changedCached)
                OnChanged();
        }

        // Protected Methods (6) 

        /// <summary>
        /// Fügt dem zuletzt mit <see cref="BeginUpdate()"/> gestarteten Vorgang ein Objekt hinzu.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        protected void AddContext<T>(T t)
        {
            _context.Set(t);
        }
        /// <summary>
        /// Fügt dem zuletzt mit <see cref="BeginUpdate()"/> gestarteten Vorgang ein Objekt hinzu.
        /// </summary>
        /// <param name="o"></param>
        protected void AddContext(object o)
        {
            // Stores the object under its runtime type; null is not accepted because GetType is
            // called on it.
            _context.Set(o.GetType(), o);
        }
        /// <summary>
        /// Löscht die Kontextinformationen.
        /// </summary>
        protected void ClearContext()
        {
            _context.Clear();
        }
        /// <summary>
        /// Erstellt das Kontextmenü.
        /// </summary>
        protected virtual void CreateContextMenu()
        {
            // An existing menu is kept and merged with the default menu if the two differ. Without
            // a default menu an empty one is created in components, so it is disposed with the
            // control.
            if (DefaultContextMenuStrip != null)
            {
                if (ContextMenuStrip == null)
                    ContextMenuStrip = DefaultContextMenuStrip;
                else
                    if (ContextMenuStrip != DefaultContextMenuStrip)
                        ContextMenuStrip = Util.Merge(ContextMenuStrip, DefaultContextMenuStrip);
            }
            else
                if (ContextMenuStrip == null)
                    ContextMenuStrip = new ContextMenuStrip(components);
            // A ToolStrip the context already has is left in place.
            if (_context.ToolStrip == null)
                _context.ToolStrip = ContextMenuStrip;
        }
        /// <summary>
        /// Sucht einen gesetzten Kontext.
        /// </summary>
        /// <typeparam name="T">Gesuchter Typ.</typeparam>
        protected T FindContext<T>()
        {
            return _context.Get<T>();
        }
        /// <summary>
        /// Ruft einen Eigenschaftswert ab.
        /// </summary>
        /// <typeparam name="T">der Typ der Eigenschaft</typeparam>
        /// <param name="prop">die Eigenschaft als Lambda-Ausdruck formuliert</param>
        protected T Get<T>(Expression<Func<object>> prop)
        {
            var property = GetPropertyName(prop);
            // A property that was never set yields default(T). A stored value of another type
            // makes the cast throw.
            return _propertyValues.TryGetValue(property, out var result) ? (T)result : default;
        }
        /// <summary>
        /// löst das Ereignis <see cref="ControlStandard.Changed"/> aus.
        /// </summary>
        protected virtual void OnChanged()
        {
            if (Updating)
            {
                // While updating, any number of changes collapse into a single Changed raised by
                // EndUpdate.
                _changedCached = true;
                return;
            }
            _changedCached = false;
            Changed?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// löst das Ereignis <see cref="ControlStandard.Demand"/> aus.
        /// </summary>
        /// <param name="args">die zu verwendenden Argumente</param>
        protected virtual void OnDemand(TypedEventArgs<object> args)
        {
            Demand?.Invoke(this, args);
        }
        /// <summary>
        /// löst das Ereignis <see cref="ControlStandard.PropertyChanged"/> aus.
        /// </summary>
        /// <param name="prop">die Eigenschaft als Lambda-Ausdruck formuliert</param>
        protected void OnPropertyChanged(Expression<Func<object>> prop)
        {
            Condition.ArgumentIsNotNull(prop, nameof(prop));
            OnPropertyChanged(GetPropertyName(prop));
        }
        /// <summary>
        /// löst das Ereignis <see cref="ControlStandard.PropertyChanged"/> aus.
        /// </summary>
        /// <param name="property">die Eigenschaft</param>
        protected virtual void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        /// <summary>
        /// Aktiviert das Control, das der im angegebenen Control enthaltenen Form als nächstes fokussierbar ist.
        /// </summary>
        /// <param name="control">das Steuerelement, auf das das Fokus gesetzt wurde</param>
        /// <param name="forward">true, wenn der Fokus in Vorwärtsrichtung verschoben werden soll, ansonsten false</param>
        protected void SelectNextControlOnForm(Control control, bool forward)
        {
            // Moves to tab stops only, includes nested controls and wraps at the end. Does nothing
            // when the control is not on a form.
            FindForm()?.SelectNextControl(control, forward, true, true, true);
        }
        /// <summary>
        /// Legt den Wert einer Eigenschaft fest.
        /// </summary>
        /// <typeparam name="T">der Typ der Eigenschaft</typeparam> 
        /// <param name="value">der neue Wert</param>
        /// <param name="prop">die Eigenschaft als Lambda-Ausdruck formuliert</param>
        /// <returns>true, wenn der Tert geändert wurde, ansonsten false</returns>
        protected bool Set<T>(T value, Expression<Func<object>> prop)
        {
            Condition.ArgumentIsNotNull(prop, nameof(prop));
            var property = GetPropertyName(prop);
            var newValue = (object)value;
            if (_propertyValues.TryGetValue(property, out var result))
            {
                // Equality is checked from both sides so that a null on either side counts as a
                // change, while null to null does not. Types without an Equals override compare by
                // reference.
                if ((result != null && !result.Equals(newValue)) || (newValue != null && !newValue.Equals(result)))
                {
                    _propertyValues[property] = newValue;
                    OnPropertyChanged(property);
                    return true;
                }
            }
            else
            {
                // The first Set of a property always reports a change, even when the value equals
                // default(T).
                _propertyValues.Add(property, newValue);
                OnPropertyChanged(property);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Legt einen Kontext fest.
        /// </summary>
        /// <typeparam name="T">Typ des festzulegenden Kontextes.</typeparam> 
        protected void SetContext<T>(T t)
        {
            // Earlier entries of T are always removed. A null argument only clears. Main becomes
            // the runtime type, which may be a subtype of T.
            _context.Clear<T>();
            if (!Equals(t, null))
            {
                _context.Main = t.GetType();
                _context.Set(t);
            }
        }
        /// <summary>
        /// Verschaltet den Aufruf eines Methodendelegaten (Callback-Prozedur) für ein Steuerelement so um, dass der Aufruf threadsicher ist.
        /// </summary>
        protected void ThreadSafe(MethodInvoker invoker)
        {
            // Invoke blocks the calling thread until the UI thread has run the delegate.
            if (InvokeRequired)
                Invoke(invoker);
            else 
                invoker();
        }
        private void _context_Demand(object sender, TypedEventArgs<object> e)
        {
            OnDemand(e);
        }
        private void ControlStandard_Load(object sender, EventArgs e)
        {
            if (AutoCreateMenuForContext)
                CreateContextMenu();
        }
        private static string GetPropertyName(Expression<Func<object>> prop)
        {
            // A value-type property in a Func<object> lambda is wrapped in a Convert node, so its
            // member sits in the operand, e.g. () => Count. Any other expression shape throws.
            if (prop.Body is UnaryExpression)
                return ((MemberExpression)((UnaryExpression)prop.Body).Operand).Member.Name;
            if (prop.Body is MemberExpression)
                return ((MemberExpression)prop.Body).Member.Name;
            throw new ApplicationException();
        }
        private IEnumerable<TableLayoutPanel> GetTableLayoutPanels(Control control = null)
        {
            control = control ?? this;
            return control.Controls.OfType<TableLayoutPanel>();
        }
        private static void OnControlStandardCreated(ControlStandard control)
        {
            ControlStandardCreated?.Invoke(control, EventArgs.Empty);
        }
        private void SetLabelWidthIncludeNestedControls(int width)
        {
            // Covers direct TableLayoutPanels and the ControlStandard controls inside them, then
            // direct ControlStandard children, then panels held in direct Panels. Nested
            // ControlStandard controls carry the width further down through their own LabelWidth.
            SetLabelWidthOnTableLayoutPanelsIncludeNestedControlsStandard(width);
            SetLabelWidthOnNestedControlsStandard(width);
            SetLabelWidthOnNestedControlsPanel(width);
        }
        private void SetLabelWidthOnNestedControlsPanel(int width)
        {
            // TableLayoutPanel derives from Panel, so direct TableLayoutPanels also match here,
            // and the TableLayoutPanels inside them are reached too.
            foreach (var nested in Controls.Cast<object>().Where(nested => nested is Panel))
            {
                ((Panel)nested).Controls.OfType<TableLayoutPanel>().ToList().ForEach(p => { p.ColumnStyles[0].Width = width; });
            }
        }
        private void SetLabelWidthOnNestedControlsStandard(int width, Control control = null)
        {
            control = control ?? this;
            foreach (var nested in control.Controls.Cast<object>().Where(nested => nested is ControlStandard))
                ((ControlStandard)nested).LabelWidth = width;
        }
        private void SetLabelWidthOnTableLayoutPanelsIncludeNestedControlsStandard(int width)
        {
            foreach (var panel in GetTableLayoutPanels())
            {
                // Each panel must have at least one column style, otherwise indexing column 0
                // throws.
                panel.ColumnStyles[0].Width = width;
                SetLabelWidthOnNestedControlsStandard(width, panel);
            }
        }
        #endregion Methods 

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._context = new Context(this.components);
            this.SuspendLayout();
            this._context.Main = null;
            this._context.ToolStrip = null;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ControlStandard";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
