/*
 * Hosts a set of extensions in a two-pane view: the left list shows each extension's caption,
 * grouped by its Group name, with an icon and an italic description, and the right panel shows the
 * control of the one selected extension. Add records the extensions, creates their list items and
 * relays their status and progress events. Selection changes swap the hosted control and raise
 * SelectedChanged. AdjustColumnWidth runs after construction, after each Add and on resize, and it
 * also selects the first item when none is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	public partial class ControlExtensionContainerExplorer : UserControl
	{
		/// <summary>
		/// Set while AdjustColumnWidth runs so that its Resize handler does not call it again.
		/// </summary>
		bool _adjustingColumnWidths;

		readonly List<IExtension> _extensions = new List<IExtension>();

		[DefaultValue(null)]
		[Browsable(false)]
		public IExtension Selected
		{
			get
			{
				// Called off the UI thread, this re-reads the property on the UI thread through
				// Invoke and returns that value.
				if (this.InvokeRequired)
				{
					IExtension result = null;
					this.Invoke(new MethodInvoker(delegate { result = this.Selected; }));
					return result;
				}

				foreach (ListViewItem item in _listView.Items)
					if (item.Selected)
						return item.Tag as IExtension;

				return null;
			}
			set
			{
				// Selects only items whose Tag is value, so setting null deselects all of them.
				foreach (ListViewItem item in _listView.Items)
					item.Selected = item.Tag == value;
			}
		}

		public string Status
		{
			get
			{
				return Selected == null ? "" : Selected.Status;
			}
		}

		public int Progress
		{
			get
			{
				return Selected == null ? 0 : Selected.Progress;
			}
		}

		public List<IExtension> Extensions
		{
			// Returns a copy, so changing the returned list leaves this control's list unchanged.
			get { return new List<IExtension>(_extensions); }
		}

		internal string SelectedGroup
		{
			get
			{
				return SelectedItem == null ? null : SelectedItem.Group.Name;
			}
		}

		internal string SelectedName
		{
			get
			{
				return SelectedItem == null ? null : SelectedItem.Text;
			}
		}

		ListViewItem SelectedItem
		{
			get
			{
				// Yields null unless exactly one item is selected.
				return _listView.SelectedItems != null && _listView.SelectedItems.Count == 1 ? _listView.SelectedItems[0] : null;
			}
		}

		public event EventHandler SelectedChanged;

		public event EventHandler StatusChanged;

		public event EventHandler ProgressChanged;

		void OnSelectedChanged()
		{
			if (SelectedChanged != null)
				SelectedChanged(this, EventArgs.Empty);
		}

		void OnStatusChanged(IExtension extension)
		{
			// Only events from the currently selected extension are passed on.
			if (StatusChanged != null && extension == Selected)
				StatusChanged(this, EventArgs.Empty);
		}

		void OnProgressChanged(IExtension extension)
		{
			if (ProgressChanged != null && extension == Selected)
				ProgressChanged(this, EventArgs.Empty);
		}

		public ControlExtensionContainerExplorer()
		{
			InitializeComponent();
			AdjustColumnWidth();
		}

		public void Add(List<IExtension> extensions)
		{
			if (extensions == null)
				throw new ArgumentNullException("extensions");

			_extensions.AddRange(extensions);
			// The default comparer is used, so the extension type must be comparable.
			_extensions.Sort();

			foreach (IExtension extension in extensions)
			{
				CreateItem(extension);

				// Events are relayed through Selected, so they reach listeners only for the
				// selected extension.
				extension.StatusChanged += delegate(object sender, EventArgs e)
				{
					OnStatusChanged(sender as IExtension);
				};

				extension.ProgressChanged += delegate(object sender, EventArgs e)
				{
					OnProgressChanged(sender as IExtension);
				};
			}

			AdjustColumnWidth();
		}

		private void CreateItem(IExtension extension)
		{
			if (extension == null)
				throw new ArgumentNullException("extension");

			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(delegate { CreateItem(extension); }));
				return;
			}

			// The indexer returns null when no group has this key, and a new group is then made
			// with the name as key and header.
			ListViewGroup group = _listView.Groups[extension.Group];

			if (group == null)
			{
				group = new ListViewGroup(extension.Group, extension.Group);
				_listView.Groups.Add(group);
			}

			// A caption may appear only once within a group, and a repeat throws.
			if (group.Items.ContainsKey(extension.Caption))
				throw new ArgumentException("caption");

			ListViewItem item = _listView.Items.Add(extension.Caption);
			item.Group = group;
			item.Tag = extension;

			if (extension.Description != null)
			{
				item.ToolTipText = extension.Description;

				ListViewItem.ListViewSubItem subItem = item.SubItems.Add("");
				subItem.Font = new System.Drawing.Font(item.Font, System.Drawing.FontStyle.Italic);
				subItem.Text = extension.Description;
			}

			if (extension.Image != null)
			{
				_imageList.Images.Add(extension.Image);
				// The new image is the last one in the list, so with three images already stored
				// it gets index 3.
				item.ImageIndex = _imageList.Images.Count - 1;
			}
		}

		void AdjustColumnWidth()
		{
			_adjustingColumnWidths = true;

			_listView.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);

			// Selecting here raises SelectedIndexChanged, which shows that item's control.
			if (_listView.Items.Count > 0 && SelectedItem == null)
				_listView.Items[0].Selected = true;

			_adjustingColumnWidths = false;
		}

		private void _listView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This also runs on deselection, and then it leaves the panel empty without raising
			// SelectedChanged.
			_panel.Controls.Clear();

			if (SelectedItem != null)
			{
				Control panel = ((IExtension)SelectedItem.Tag).Control;
				_panel.Controls.Add(panel);
				panel.Dock = System.Windows.Forms.DockStyle.Fill;
			
				OnSelectedChanged();
			}
		}

		private void _listView_Resize(object sender, EventArgs e)
		{
			if (!_adjustingColumnWidths)
				AdjustColumnWidth();
		}
	}
}
