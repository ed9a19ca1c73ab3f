using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Lib {

	public abstract class TemplatePluginContextFunction<T> : Plugin, IPluginContextFunction, IContextExtension {

		public event EventHandler Changed;
		public event EventHandler<TypedEventArgs<Object>> Demand;
		public event EventHandler Discarded;
		public event EventHandler EnabledChanged;

		private Context _context;
		private Boolean _enabled = true;

		protected TemplatePluginContextFunction() {
			Category = ContextFunctionCategory.All;
			Caption = GetType().FullName;
			// Starts disabled until a context is set and Update runs.
			Enabled = false;
			Visible = true;
		}

		public String Caption { get; private set; }
		protected String CaptionPlural { get; set; }
		protected String CaptionSingular { get; set; }

		[DefaultValue(ContextFunctionCategory.All)]
		public ContextFunctionCategory Category { get; protected set; }

		public Context Context {
			get {
				return _context;
			}
			set {
				// Handlers move from the old context to the new one, so a replaced context no
				// longer triggers Update.
				if (!ReferenceEquals(value, _context)) {
					if (_context != null) {
						_context.Changed -= Context_Changed;
						_context.Executed -= Context_Executed;
					}
					_context = value;
					if (_context != null) {
						_context.Changed += Context_Changed;
						_context.Executed += Context_Executed;
					}
				}
			}
		}

		public Boolean Enabled {
			get {
				return _enabled;
			}
			protected set {
				if (!Equals(value, _enabled)) {
					_enabled = value;
					OnEnabledChanged();
				}
			}
		}

		public Image Image { get; protected set; }
		public String Rank { get; protected set; }
		protected Boolean RestrictToSingleObject { get; set; }
		public Keys Shortcut { get; protected set; }
		public String ToolTip { get; protected set; }
		public Boolean Visible { get; protected set; }
		protected Boolean VisibleWhenDisabled { get; set; }

		/// <summary>
		/// Detaches from the context before Stop, so no Update can run while stopping; subscribers
		/// are notified once and then released.
		/// </summary>
		public void Discard() {
			Context = null;
			Stop();
			if (Discarded != null) {
				Discarded(this, EventArgs.Empty);
				Discarded = null;
			}
		}

		public void Execute() {
			if (CanExecute()) {
				T[] objects = GetConfirmedObjects().ToArray();
				if (objects.Any()) {
					// Two or more objects go to the batch overload, and exactly one goes to the
					// single-object overload.
					if (objects.Skip(1).Any()) {
						Call(objects);
					} else {
						Call(objects.First());
					}
				}
			}
		}

		public IEnumerable<IContextExtension> GetExtensions() {
			// A null result from an override counts as no extensions; each extension is
			// initialized before it is returned.
			var extensions = CreateExtensions() ?? new TemplatePluginContextFunction<T>[0];
			extensions.ToList().ForEach(e => e.Init());
			return extensions;
		}

		/// <summary>
		/// Calls a single object.
		/// </summary>
		/// <param name="obj">the object</param>
		protected abstract void Call(T obj);

		/// <summary>
		/// Calls a set of objects.
		/// </summary>
		/// <param name="objs">a set of objects</param>
		protected virtual void Call(IEnumerable<T> objs) {
			// Objects are filtered through Handle again, because overrides of GetConfirmedObjects
			// may return objects that Handle did not pass.
			foreach (T item in objs.Where(Handle)) {
				Call(item);
			}
		}

		/// <summary>
		/// Creates extension functions.
		/// </summary>
		/// <returns>an instance of <see cref="IEnumberable&lt;TemplatePluginContextFunction&lt;T&gt;&gt;"/>, by default a copy of the base object in an array</returns>
		protected virtual IEnumerable<TemplatePluginContextFunction<T>> CreateExtensions() {
			return new[] { Clone() };
		}

		/// <summary>
		/// Determines whether this context function should handle a given object.
		/// </summary>
		/// <param name="obj">the object</param>
		/// <returns>by default, <c>true</c></returns>
		protected virtual Boolean Handle(T obj) {
			return true;
		}

		/// <summary>
		/// Gets a copy of this context function.
		/// </summary>
		/// <returns>the copy</returns>
		protected virtual TemplatePluginContextFunction<T> Clone() {
			var clone = this.Clone<TemplatePluginContextFunction<T>>();
			clone.Caption = Caption;
			clone.Category = Category;
			clone.Enabled = Enabled;
			clone.Image = Image;
			clone.Rank = Rank;
			clone.Shortcut = Shortcut;
			clone.ToolTip = ToolTip;
			clone.Visible = Visible;
			return clone;
		}

		/// <summary>
		/// Updates the enabled and the visible state of this context function and invokes the <c>Changed</c> event.
		/// </summary>
		protected virtual void Update() {
			Enabled = CanExecute();
			// With VisibleWhenDisabled off, a disabled function is hidden as well.
			Visible = (Enabled || VisibleWhenDisabled);
			OnChanged();
		}

		/// <summary>
		/// Determines the caption that is displayed when a single object is selected.
		/// </summary>
		/// <param name="obj">the objects</param>
		/// <returns>the context function caption</returns>
		protected virtual String GetCaption(T obj) {
			return CaptionSingular;
		}

		/// <summary>
		/// Determines the caption which is displayed when a set of objects is selected.
		/// </summary>
		/// <param name="objs">the objects</param>
		/// <returns>the context function caption</returns>
		protected virtual String GetCaption(IEnumerable<T> objs) {
			return CaptionPlural;
		}

		protected virtual IEnumerable<T> GetConfirmedObjects() {
			return GetHandledObjects();
		}

		protected void OnChanged() {
			if (Changed != null) {
				Changed(this, EventArgs.Empty);
			}
		}

		protected void OnDemand(Object obj) {
			if (Demand != null) {
				Demand(this, new TypedEventArgs<Object>(obj));
			}
		}

		protected void OnEnabledChanged() {
			if (EnabledChanged != null) {
				EnabledChanged(this, EventArgs.Empty);
			}
		}

		private void Context_Changed(object sender, EventArgs e) {
			Update();
		}

		private void Context_Executed(object sender, EventArgs e) {
			Update();
		}

		protected Boolean CanExecute() {
			// Without a context, or with a context holding no T, the function cannot run.
			if (Context == null || Context.Contains<T>() == false) {
				return false;
			}
			var objs = GetHandledObjects();
			var isEmpty = !objs.Any();
			var isMultiple = objs.AreMultiple();
			// Needs at least one handled object, and at most one when RestrictToSingleObject is
			// set.
			var canExecute = (isEmpty == false
				&& (RestrictToSingleObject == false || isMultiple == false)
			);
			if (canExecute) {
				Caption = isMultiple
					? GetCaption(objs)
					: GetCaption(objs.Single());
			} else {
				// Wenn VisibleWhenDisabled speichern wir den Caption String auch für 
				// disabled Kontextfunktionen, damit wenn der disabled Kontextfunktion
				// irgend wann doch enabled wird, nicht trotzdem der String von einem 
				// alten Kontext verwendet wird.
				if (VisibleWhenDisabled == true) {
					// GetCaption(null) binds to the overload for a single T, so overrides must
					// accept null.
					Caption = GetCaption(null);
				}
			}
			return canExecute;
		}

		private IEnumerable<T> GetHandledObjects() {
			return Context.GetAll<T>()
				.Where(Handle)
				.ToList();
		}
	}
}
