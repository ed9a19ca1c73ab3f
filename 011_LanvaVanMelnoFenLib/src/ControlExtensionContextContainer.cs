/*
 * Hosts a `ControlExtensionEditableContainer` and drives it from one context object. Each added
 * extension decides through `Handle(Context)` whether it applies: if so it receives the context
 * and is shown, otherwise it is cleared and hidden. `Set` first settles unsaved changes by
 * auto-saving, discarding or asking the user, then hands over to `ForceSet`, which stores the
 * context and reruns `UpdateExtensions`. Events from the inner container and from the extensions
 * are raised again from this control. `Dispose` unhooks the extension handlers again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	public class ControlExtensionContextContainer : UserControl
	{
		private IContainer components;
		private ControlExtensionEditableContainer _controlExtensionEditableContainer;

		/// <summary>
		/// Maps each added extension to whether its last `Handle(Context)` returned true; entries
		/// start false, and `Dictionary.Add` throws on an extension added twice.
		/// </summary>
		private readonly Dictionary<IExtensionContext, bool> _extensions = new Dictionary<IExtensionContext, bool>();
		/// <summary>
		/// Lets `ForceSet` keep the nested `UpdateExtensions` from raising `Changed`, so that
		/// `ForceSet` raises it once itself afterwards.
		/// </summary>
		private bool _fireEvents = true;

		// Events
		public event EventHandler Changed;
		public event EventHandler<TypedEventArgs<object>> Demand;
		/// <summary>
		/// Subscriptions go straight to the inner container, which must already exist, so this only
		/// works after the constructor's `InitializeComponent` call.
		/// </summary>
		public event EventHandler<TypedEventArgs<IExtension>> ExtensionSetup
		{
			add { _controlExtensionEditableContainer.ExtensionSetup += value; }
			remove { _controlExtensionEditableContainer.ExtensionSetup -= value; }
		}
		public event EventHandler SelectedChanged;
		public event EventHandler<TypedEventArgs<IExtensionContext>> StateChanged;

		public ControlExtensionContextContainer()
		{
			InitializeComponent();

			AllowChangeModifiedExtension = true;

			_controlExtensionEditableContainer.StateChanged += ControlExtensionEditableContainer_StateChanged;
		}

		// Properties
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowChangeModifiedExtension
		{
			get { return _controlExtensionEditableContainer.AllowChangeModifiedExtension; }
			set { _controlExtensionEditableContainer.AllowChangeModifiedExtension = value; }
		}
		public object Context { get; private set; }
		public bool Modified
		{
			get { return _controlExtensionEditableContainer.Modified; }
		}
		public bool ModifiedUnsavable
		{
			get { return _controlExtensionEditableContainer.ModifiedUnsavable; }
		}
		public bool Savable
		{
			get { return _controlExtensionEditableContainer.Savable; }
		}
		public bool Saving
		{
			get { return _controlExtensionEditableContainer.Saving; }
		}
		[DefaultValue(null)]
		[Browsable(false)]
		public IExtensionContext Selected
		{
			get { return (IExtensionContext)_controlExtensionEditableContainer.Selected; }
			set { _controlExtensionEditableContainer.Selected = value; }
		}

		// Methods
		private void OnChanged()
		{
			Changed?.Invoke(this, EventArgs.Empty);
		}
		private void OnDemand(object obj)
		{
			Demand?.Invoke(this, new TypedEventArgs<object>(obj));
		}
		private void OnSelectedChanged()
		{
			SelectedChanged?.Invoke(this, EventArgs.Empty);
		}
		private void OnStateChanged(IExtensionContext extension)
		{
			StateChanged?.Invoke(this, new TypedEventArgs<IExtensionContext>(extension));
		}
		/// <summary>
		/// Subscribes to the extension's `Demand` while the inner container reports it visible and
		/// unsubscribes when hidden, then forwards the state change.
		/// </summary>
		private void ControlExtensionEditableContainer_StateChanged(object sender, TypedEventArgs<IExtensionEditable> e)
		{
			IExtensionContext extension = (IExtensionContext)e.Argument;

			if (IsVisible(extension))
			{
				extension.Demand += Extension_Demand;
			}
			else
			{
				extension.Demand -= Extension_Demand;
			}

			OnStateChanged(extension);
		}
		private void ControlExtensionEditableContainer_Changed(object sender, EventArgs e)
		{
			OnChanged();
		}
		private void ControlExtensionEditableContainer_SelectedChanged(object sender, EventArgs e)
		{
			OnSelectedChanged();
		}
		/// <summary>
		/// A change inside one extension re-evaluates only that extension, not the whole set.
		/// </summary>
		private void Extension_Changed(object sender, EventArgs e)
		{
			IExtensionContext extension = (IExtensionContext)sender;

			Update(extension);
		}
		private void Extension_Demand(object sender, TypedEventArgs<object> e)
		{
			OnDemand(e.Argument);
		}
		public void Add(List<IExtensionContext> extensions)
		{
			foreach (IExtensionContext extension in extensions)
			{
				Add(extension);
			}
		}
		/// <summary>
		/// The extension is registered hidden and untouched by `Context`; it is applied only on the
		/// next `UpdateExtensions` or `ForceSet`.
		/// </summary>
		public void Add(IExtensionContext extension)
		{
			Condition.ArgumentIsNotNull(extension, "extension");

			_extensions.Add(extension, false);
			_controlExtensionEditableContainer.Add(extension, false);

			SetEvents(extension, true);
		}
		public void Cancel()
		{
			_controlExtensionEditableContainer.Cancel();
		}
		public IEnumerable<IExtensionContext> GetExtensions(bool visible, bool active)
		{
			return _controlExtensionEditableContainer.GetExtensions(visible, active).Cast<IExtensionContext>();
		}
		public bool IsVisible(IExtensionContext extension)
		{
			return _controlExtensionEditableContainer.IsVisible(extension);
		}
		public bool Save()
		{
			return _controlExtensionEditableContainer.Save();
		}
		public void Select(object obj)
		{
			_controlExtensionEditableContainer.Select(obj);
		}
		public bool Set(object obj)
		{
			return Set(obj, false, true, false);
		}
		/// <summary>
		/// Questions arise only when the context really changes and there are modifications. A
		/// refused discard aborts only with `allowCancel`, otherwise execution continues. With
		/// `autoSave`, `Save` runs and its result is ignored. Otherwise, with `allowCancel` a
		/// three-way dialog gives Cancel to abort, Yes to save and anything else to go on without
		/// saving. A failed save aborts only with `allowCancel`. The short overload uses no
		/// auto-save, auto-discard and no cancel.
		/// </summary>
		public bool Set(object obj, bool autoSave, bool autoDiscard, bool allowCancel)
		{
			if (Context != obj && Modified)
			{
				if (ModifiedUnsavable && !autoDiscard)
				{
					// Nutzer fragen ob Änderungen verworfen werden sollen
					if (!Util.DiscardQuestion())
					{
						if (allowCancel)
						{
							return false;
						}
					}
				}

				if (Savable)
				{
					if (autoSave)
					{
						// Änderungen speichern
						Save();
					}
					else
					{
						bool cancelSet = false;
						bool save;

						if (allowCancel)
						{
							DialogResult dr = Util.SaveCancelQuestion();
							cancelSet = (dr == DialogResult.Cancel);
							save = (dr == DialogResult.Yes);
						}
						else
						{
							save = Util.SaveQuestion();
						}

						if (cancelSet)
						{
							return false;
						}

						if (save)
						{
							if (!Save())
							{
								if (allowCancel)
								{
									return false;
								}
							}
						}
					}
				}
			}

			ForceSet(obj);

			return true;
		}
		/// <summary>
		/// Skips every question and passes `enforce` true to each applicable extension's `Set`;
		/// `ForceSet` still raises `Changed` at its end.
		/// </summary>
		public void ForceSetSilent(object obj)
		{
			Condition.ArgumentIsNotNull(obj, "obj");

			ForceSet(obj, true);
		}
		public void SetVisible(IEnumerable<IExtensionContext> extensions)
		{
			_controlExtensionEditableContainer.SetVisible(extensions);
		}
		public void SetVisible(IExtensionContext extension, bool visible)
		{
			_controlExtensionEditableContainer.SetVisible(extension, visible);
		}
		/// <summary>
		/// Extension handlers are removed around `Set` and `Clear` so that a `Changed` raised by
		/// the extension does not re-enter `Update` mid-loop. The key list is a snapshot so the
		/// loop may write states back into `_extensions`.
		/// </summary>
		public void UpdateExtensions(bool enforce = false)
		{
			var oldFireEvents = _fireEvents;
			_fireEvents = false;

			var oldSelected = Selected;

			foreach (var extension in _extensions.Keys.ToList())
			{
				var oldState = _extensions[extension];
				var state = extension.Handle(Context);

				SetEvents(extension, false);

				if (state)
				{
					extension.Set(Context, enforce);
				}
				else
				{
					extension.Clear();
				}

				SetEvents(extension, true);

				if (oldState != state)
				{
					_extensions[extension] = state;
				}
			}

			// Shows exactly the extensions whose `Handle` returned true; this may move the
			// selection away.
			SetVisible(_extensions.Where(p => p.Value).Select(p => p.Key).ToList());

			// Restores the previous selection only if it was lost and is still visible.
			if (!ReferenceEquals(Selected, oldSelected) && oldSelected != null && IsVisible(oldSelected))
			{
				Selected = oldSelected;
			}

			_fireEvents = oldFireEvents;

			// True only when not called from `ForceSet`, which raises `Changed` itself.
			if (_fireEvents)
			{
				OnChanged();
			}
		}
		/// <summary>
		/// `Context` is assigned before `UpdateExtensions` because that method passes `Context` to
		/// every extension.
		/// </summary>
		private void ForceSet(object obj, bool enforceUpdateExentsions = false)
		{
			if (Saving)
			{
				throw new InvalidOperationException("Es wird gerade gespeichert.");
			}

			var oldFireEvents = _fireEvents;
			_fireEvents = false;

			Context = obj;

			UpdateExtensions(enforceUpdateExentsions);

			_fireEvents = oldFireEvents;

			OnChanged();
		}
		private void SetEvents(IExtensionContext extension, bool register)
		{
			if (register)
			{
				extension.Changed += Extension_Changed;
				extension.Demand += Extension_Demand;
			}
			else
			{
				extension.Changed -= Extension_Changed;
				extension.Demand -= Extension_Demand;
			}
		}
		private void Update(IExtensionContext extension)
		{
			bool oldState = _extensions[extension];
			// With state false the extension is not cleared here, only hidden when its state
			// flips.
			bool state = extension.Handle(Context);

			if (state)
			{
				SetEvents(extension, false);
				extension.Set(Context, false);
				SetEvents(extension, true);
			}

			if (oldState != state)
			{
				_extensions[extension] = state;

				SetVisible(extension, state);
			}
		}

		// Overrides
		protected override void Dispose(bool disposing)
		{
			// Unhooks every extension the inner container lists so the extensions keep no handler
			// pointing back at this control.
			foreach (IExtensionContext extension in _controlExtensionEditableContainer.Extensions.Cast<IExtensionContext>())
			{
				SetEvents(extension, false);
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The inner container's `Changed` and `SelectedChanged` are hooked here; `StateChanged` is
		/// hooked in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			_controlExtensionEditableContainer = new ControlExtensionEditableContainer();
			SuspendLayout();

			_controlExtensionEditableContainer.AllowChangeModifiedExtension = true;
			_controlExtensionEditableContainer.Dock = DockStyle.Fill;
			_controlExtensionEditableContainer.Location = new Point(0, 0);
			_controlExtensionEditableContainer.MinimumSize = new Size(200, 200);
			_controlExtensionEditableContainer.Name = "_controlExtensionEditableContainer";
			_controlExtensionEditableContainer.Size = new Size(200, 200);
			_controlExtensionEditableContainer.TabIndex = 0;
			_controlExtensionEditableContainer.SelectedChanged += ControlExtensionEditableContainer_SelectedChanged;
			_controlExtensionEditableContainer.Changed += ControlExtensionEditableContainer_Changed;

			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_controlExtensionEditableContainer);
			Name = "ControlExtensionContextContainer";
			Size = new Size(200, 200);
			ResumeLayout(false);
		}
	}
}
