using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace LanvaVan.MelnoFen.Lib {
	partial class ControlDatabaseConnectionList {
		private IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this._listView = new System.Windows.Forms.ListView();
			this._columnHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();

			this._listView.BorderStyle  = BorderStyle.None;
			this._listView.Columns.AddRange(new ColumnHeader[] { this._columnHeader });
			this._listView.Dock         = DockStyle.Fill;
			this._listView.FullRowSelect  = true;
			this._listView.HeaderStyle    = ColumnHeaderStyle.Nonclickable;
			this._listView.HideSelection  = false;
			this._listView.Location       = new System.Drawing.Point(0, 0);
			this._listView.MultiSelect    = false;
			this._listView.Name           = "_listView";
			this._listView.Size           = new System.Drawing.Size(396, 400);
			this._listView.Sorting        = SortOrder.Ascending;
			this._listView.TabIndex       = 0;
			this._listView.UseCompatibleStateImageBehavior = false;
			this._listView.View              = View.List;
			this._listView.SelectedIndexChanged += new EventHandler (_listView_SelectedIndexChanged);
			this._listView.DoubleClick          += new EventHandler (_listView_DoubleClick);
			this._columnHeader.Text  = "Name";
			this._columnHeader.Width = -1;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode       = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._listView);
			this.Name       = "ControlDatabaseConnectionList";
			this.Size       = new System.Drawing.Size(396, 400);
			this.ResumeLayout(false);
		}
	}
}
