/*
 * Stores per-user column widths for a ListView, under a settings name built from the control's
 * path up to its form.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib {
	public sealed class SettingsListView : ApplicationSettingsBase {

		public SettingsListView(ListView listView)
			: base(GetName(listView)) {
		}

		[UserScopedSetting]
		public Int32[] ColumnWidths {
			get {
				return (Int32[])this["ColumnWidths"] ?? new Int32[0];
			}
			set {
				this["ColumnWidths"] = value;
			}
		}

		/// <summary>
		/// Walks up the parents to the nearest Form: a view "list" in panel "main" on form
		/// App.Form1 gives "App.Form1.main.list.", with a trailing dot.
		/// </summary>
		private static String GetName(ListView view) {
			String path = "";
			Control control = view;
			while (control is Form == false) {
				path = control.Name + "." + path;
				control = control.Parent;
			}
			return control.GetType().FullName + "." + path;
		}
	}
}
