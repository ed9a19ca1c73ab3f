/*
 * Hosts a set of extensions as pages of a single tab control, keeping per-extension state in a
 * dictionary keyed by the extension. Adding an extension records whether it is visible; visible
 * ones get a tab page that is created once and reused when the extension is hidden and shown
 * again. The extension's own control is placed on its page only when that page first becomes the
 * selected tab. Selection changes are reported through events, and a subscriber can veto leaving
 * the current tab. Disposing the container detaches every caption handler and discards extensions
 * that are still visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	public sealed class ControlExtensionContainer : ControlStandard
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList _imageList;
		private System.Windows.Forms.TabControl _tabControl;

		private readonly Dictionary<IExtension, ExtensionInfo> _extensionInfos = [];

		/// <summary>
		/// Per-extension record that mirrors caption changes onto the tab text and tracks which tab
		/// control currently holds the page.
		/// </summary>
		internal sealed class ExtensionInfo
		{
			internal ExtensionInfo(IExtension extension)
			{
				Extension = extension;
				Extension.CaptionChanged += Extension_CaptionChanged;
			}

			internal IExtension Extension { get; private set; }

			internal TabControl TabControl { get; private set; }

			/// <summary>
			/// The page can be assigned only once; a second assignment throws, so AddTab creates
			/// the page only while this is null.
			/// </summary>
			internal TabPage TabPage
			{
				get
				{
					return _tabPage;
				}
				set
				{
					if (_tabPage != null)
					{
						throw new InvalidOperationException("TabPage bereits gesetzt");
					}

					_tabPage = value;
					if (_tabPage != null)
					{
						// A freshly created page has no parent yet, so this stores null and AddTab
						// falls back to the container's own tab control.
						TabControl = (TabControl)_tabPage.Parent;
						_tabPage.ParentChanged += TabPage_ParentChanged;
					}
				}
			}

			private TabPage _tabPage;

			internal bool Visible { get; set; }

			private void Extension_CaptionChanged(object sender, EventArgs e)
			{
				if (TabPage != null)
				{
					TabPage.Text = Extension.Caption;
				}
			}

			/// <summary>
			/// Keeps TabControl pointing at the last non-null parent, so RemoveTab can still find
			/// the page after it has been moved into another tab control.
			/// </summary>
			private void TabPage_ParentChanged(object sender, EventArgs e)
			{
				if (_tabPage.Parent != null)
				{
					TabControl = (TabControl)_tabPage.Parent;
				}
			}
			/// <summary>
			/// <seealso cref="System.IDisposable.Dispose"/> 
			/// </summary>
			internal void Dispose()
			{
				Extension.CaptionChanged -= Extension_CaptionChanged;

				if (Visible)
				{
					Extension.Discard();
				}
			}
		}

		public ControlExtensionContainer() => InitializeComponent();

		public event CancelEventHandler BeforeSelectedChanged;

		public event EventHandler<TypedEventArgs<IExtension>> ExtensionSetup;

		public event EventHandler SelectedChanged;

		public event EventHandler<TypedEventArgs<IExtension>> StateChanged;

		public IEnumerable<IExtension> Extensions
		{
			get
			{
				// Includes hidden extensions as well as visible ones.
				return _extensionInfos.Keys.AsEnumerable();
			}
		}

		[DefaultValue((string)null)]
		[Browsable(false)]
		public IExtension Selected
		{
			get
			{
				if (_tabControl.TabPages.Count == 0)
				{
					return null;
				}

				if (_tabControl.SelectedTab == null)
				{
					return null;
				}

				// Every page is built by CreateTab with its extension stored in Tag, so this cast
				// recovers the extension.
				return (IExtension)_tabControl.SelectedTab.Tag;
			}
			set
			{
				if (value != null && !Contains(value))
				{
					throw new ArgumentException("! Contains", "value");
				}

				// A null value clears the selection; a non-null value must already have been added
				// and made visible at least once, because the page comes from its info record.
				_tabControl.SelectedTab = value != null ? GetTabPage(value) : null;
			}
		}

		public void Add(IExtension extension, bool visible)
		{
			// Duplicates are rejected; the page is built here only when visible is true, otherwise
			// it is deferred to SetVisible.
			Condition.ArgumentIs(extension, e => !Contains(e), nameof(extension), "");

			_extensionInfos.Add(extension, new ExtensionInfo(extension)
			{
				Visible = visible
			});

			if (visible)
			{
				AddTab(extension);
			}
		}

		public bool Contains(IExtension extension)
		{
			Condition.ArgumentIsNotNull(extension, nameof(extension));
			return _extensionInfos.ContainsKey(extension);
		}

		public IEnumerable<IExtension> GetExtensions(bool visible, bool active)
		{
			return from info in _extensionInfos.Values
				   where info.Visible == visible
				   select info.Extension;
		}

		public bool IsVisible(IExtension extension)
		{
			Condition.ArgumentIs(extension, Contains, nameof(extension), "");

			return _extensionInfos[extension].Visible;
		}

		public bool Select(object obj)
		{
			// Searches only visible extensions, in the dictionary's enumeration order, and selects
			// the first one that reports containing obj.
			IExtension ext = GetExtensions(true, true).FirstOrDefault(ext => ext.Contains(obj));

			if (ext != null)
			{
				Selected = ext;
				return true;
			}

			return false;
		}

		public void SetVisible(IExtension extension, bool visible)
		{
			// Returns early when nothing changes, so no tab is added twice and StateChanged fires
			// only on a real change.
			if (IsVisible(extension) == visible)
			{
				return;
			}

			_extensionInfos[extension].Visible = visible;

			if (visible)
			{
				AddTab(extension);
			}
			else
			{
				RemoveTab(extension);
			}

			OnStateChanged(extension);
		}

		public void SetVisible(IEnumerable<IExtension> extensions)
		{
			if (extensions == null)
			{
				throw new ArgumentNullException(nameof(extensions));
			}

			// An empty list passes this check and then hides every extension.
			if (extensions.Any() && !extensions.All(Contains))
			{
				throw new ArgumentException("Auflistung enthält nicht hinzugefügte Erweiterung");
			}

			// Disabling and suspending layout keeps the control from redrawing while many tabs are
			// added or removed.
			_tabControl.Enabled = false;
			_tabControl.SuspendLayout();

			// Hides everything not listed, then shows the listed ones by ascending Rank; newly
			// shown tabs are appended in that order, while tabs already visible keep their place.
			foreach (IExtension ext in _extensionInfos.Keys.Except(extensions))
			{
				SetVisible(ext, false);
			}

			foreach (IExtension ext in extensions.OrderBy(e => e.Rank))
			{
				SetVisible(ext, true);
			}

			_tabControl.ResumeLayout(true);
			_tabControl.Enabled = true;
		}

		private static void AddExtensionControlIfNecessary(TabPage tabPage)
		{
			if (tabPage.Controls.Count == 0)
			{
				CreateExtensionControl(tabPage);
			}
		}

		private void AddTab(IExtension extension)
		{
			ExtensionInfo info = _extensionInfos[extension];
			if (info.TabPage == null)
			{
				info.TabPage = CreateTab(extension);

				OnExtensionSetup(extension);
			}

			TabControl tabCtrl = info.TabControl;
			// Uses the last recorded parent control unless it is null or has no pages, in which
			// case the page goes back to the container's own tab control.
			if (tabCtrl == null || tabCtrl.TabPages.Count == 0)
			{
				tabCtrl = _tabControl;
			}

			tabCtrl.TabPages.Add(info.TabPage);
			// When the added page ends up selected, for example as the first page, no Selecting
			// event reaches it, so its content is built here.
			if (tabCtrl.SelectedTab == info.TabPage)
			{
				AddExtensionControlIfNecessary(info.TabPage);
			}
		}

		/// <summary>
		/// Wraps the extension's control in a scrolling panel with an 8-pixel padding and a
		/// 16-pixel top margin.
		/// </summary>
		private static void CreateExtensionControl(TabPage tabPage)
		{
			IExtension extension = (IExtension)tabPage.Tag;

			Panel panel = new()
			{
				AutoScroll = true,
				Dock = DockStyle.Fill
			};

			panel.DockPadding.All = 8;
			panel.DockPadding.Top = 16;

			Control control = extension.Control;
			control.Dock = DockStyle.Fill;

			tabPage.Controls.Add(panel);
			panel.Controls.Add(control);
		}

		private static TabPage CreateTab(IExtension extension)
		{
			return new TabPage
			{
				Tag = extension,
				Text = extension.Caption
			};
		}

		/// <summary>
		/// Returns true when there are no subscribers; any handler that sets Cancel makes this
		/// return false.
		/// </summary>
		private bool OnBeforeSelectedChanged()
		{
			bool cont = true;

			if (BeforeSelectedChanged != null)
			{
				CancelEventArgs eventArgs = new(false);
				BeforeSelectedChanged(this, eventArgs);

				cont = !eventArgs.Cancel;
			}

			return cont;
		}

		private void OnExtensionSetup(IExtension extension)
		{
			ExtensionSetup?.Invoke(this, new TypedEventArgs<IExtension>(extension));
		}

		private void OnSelectedChanged()
		{
			SelectedChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnStateChanged(IExtension extension)
		{
			StateChanged?.Invoke(this, new TypedEventArgs<IExtension>(extension));
		}

		private void RemoveTab(IExtension extension)
		{
			ExtensionInfo info = _extensionInfos[extension];
			info.TabControl.TabPages.Remove(info.TabPage);
		}

		private void SelectTabPage(int page)
		{
			if (page <= _tabControl.TabPages.Count && page >= 0)
			{
				_tabControl.SelectedIndex = page;
			}
		}

		private void TabControl_Deselecting(object sender, TabControlCancelEventArgs e)
		{
			// Vetoing here keeps the current tab selected.
			e.Cancel = !OnBeforeSelectedChanged();
		}

		private void TabControl_KeyDown(object sender, KeyEventArgs e)
		{
			Keys key = e.KeyData;
			// Ctrl plus a digit from 1 to 9 selects a tab by position: Ctrl+3 gives D3 minus D1,
			// which is 2, the third tab; any extra modifier pushes the key data outside this
			// range.
			if (key is >= (Keys.Control | Keys.D1) and <= (Keys.Control | Keys.D9))
			{
				SelectTabPage((int)e.KeyCode - (int)Keys.D1);
				e.Handled = true;
			}
		}

		private void TabControl_Selecting(object sender, TabControlCancelEventArgs e)
		{
			if (!e.Cancel && e.TabPage != null)
			{
				// Builds the page's content lazily on its first selection.
				AddExtensionControlIfNecessary(e.TabPage);
			}

			OnSelectedChanged();
		}

		internal TabPage GetTabPage(IExtension extension) => _extensionInfos[extension].TabPage;

		protected override void Dispose(bool disposing)
		{
			// Extension records are released whether or not disposing is true.
			foreach (ExtensionInfo info in _extensionInfos.Values)
			{
				info.Dispose();
			}

			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new(typeof(ControlExtensionContainer));
			_imageList = new System.Windows.Forms.ImageList(components);
			_tabControl = new System.Windows.Forms.TabControl();
			SuspendLayout();
			// 
			// _imageList
			// 
			// The image stream is a binary-serialized resource that this build cannot embed; the two
			// images are blank placeholders.
			_imageList.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
			_imageList.TransparentColor = System.Drawing.Color.Transparent;
			_imageList.Images.SetKeyName(0, "save.ico");
			_imageList.Images.SetKeyName(1, "edited.gif");
			// 
			// _tabControl
			// 
			_tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			_tabControl.ImageList = _imageList;
			_tabControl.Location = new System.Drawing.Point(0, 0);
			_tabControl.Name = "_tabControl";
			_tabControl.SelectedIndex = 0;
			_tabControl.Size = new System.Drawing.Size(200, 200);
			_tabControl.TabIndex = 2;
			_tabControl.Selecting += TabControl_Selecting;
			_tabControl.Deselecting += TabControl_Deselecting;
			_tabControl.KeyDown += TabControl_KeyDown;
			// 
			// ControlExtensionContainer
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			Controls.Add(_tabControl);
			MinimumSize = new System.Drawing.Size(200, 200);
			Name = "ControlExtensionContainer";
			Size = new System.Drawing.Size(200, 200);
			ResumeLayout(false);
		}
	}
}
