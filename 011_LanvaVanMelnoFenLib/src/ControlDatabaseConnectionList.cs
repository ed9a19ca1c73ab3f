/*
 * Shows database connections by name in a list view, storing each info object in its item's Tag so
 * the properties below match items to infos by reference. A bold font marks one item, separately
 * from the selection. Selection changes and a refill through Infos both raise SelectionChanged,
 * and a refill raises it only once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace LanvaVan.MelnoFen.Lib {
	public partial class ControlDatabaseConnectionList : UserControl {
		public event EventHandler SelectionChanged;

		private bool                     _fireEvents = true;
		private System.Windows.Forms.ListView _listView;
		private System.Windows.Forms.ColumnHeader _columnHeader;

		public ControlDatabaseConnectionList() {
			InitializeComponent();
		}


		[DefaultValue(null)]
		public DatabaseConnectionInfo[] Infos {
			set {
				// The old flag is restored afterwards rather than set to true, so a caller that
				// already turned events off keeps them off.
				bool fireEvents = _fireEvents;

				_fireEvents = false;

				_listView.Items.Clear();

				if (value != null) {
					foreach (DatabaseConnectionInfo info in value) {
						_listView.Items.Add(info.Name).Tag = info;
					}
				}

				_fireEvents = fireEvents;

				OnSelectionChanged();
			}
		}


		[DefaultValue(null)]
		public DatabaseConnectionInfo Marked {
			get {
				foreach (ListViewItem item in _listView.Items) {
					// The bold font is the only record of the mark, and the first bold item wins.
					if (item.Font.Bold) {
						return item.Tag as DatabaseConnectionInfo;
					}
				}
				return (null);
			}
			set {
				foreach (ListViewItem item in _listView.Items) {
					// This reads as (bold and null) or tag differs, so each item not holding value
					// turns regular and the one holding it turns bold.
					if (item.Font.Bold && value == null || item.Tag != value) {
						item.Font = new Font(item.Font, FontStyle.Regular);
					} else if (!item.Font.Bold && item.Tag == value) {
						item.Font = new Font(item.Font, FontStyle.Bold);
					}
				}
			}
		}


		[DefaultValue(null)]
		public DatabaseConnectionInfo Selected {
			get {
				ListViewItem selectedItem = SelectedItem;

				if (selectedItem != null) {
					return selectedItem.Tag as DatabaseConnectionInfo;
				}

				return (null);
			}
			set {
				foreach (ListViewItem item in _listView.Items) {
					// A null value deselects every item.
					item.Selected = (value != null && value == item.Tag);
				}
			}
		}


		private ListViewItem SelectedItem {
			get {
				// MultiSelect is off, so this yields the single selected item or null.
				if (_listView.SelectedItems != null) {
					foreach (ListViewItem item in _listView.SelectedItems) {
						return item;
					}
				}

				return (null);
			}
		}


		private void OnSelectionChanged() {
			if (_fireEvents && SelectionChanged != null) {
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		
		private void _listView_DoubleClick(object sender, EventArgs e) {
			OnDoubleClick(EventArgs.Empty);
		}


		private void _listView_SelectedIndexChanged(object sender, EventArgs e) {
			OnSelectionChanged();
		}
	}
}
