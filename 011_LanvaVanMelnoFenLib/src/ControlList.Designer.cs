namespace LanvaVan.MelnoFen.Lib
{
	partial class ControlList
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView _listView;
		private ComponentSettingsListView _componentSettingsListView;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._listView = new System.Windows.Forms.ListView();
			this._componentSettingsListView = new ComponentSettingsListView(this.components);
			this.SuspendLayout();
			// 
			// _listView
			// 
			this._listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._listView.FullRowSelect = true;
			this._listView.HideSelection = false;
			this._listView.Location = new System.Drawing.Point(0, 0);
			this._listView.MultiSelect = false;
			this._listView.Name = "_listView";
			this._listView.OwnerDraw = true;
			this._listView.Size = new System.Drawing.Size(150, 150);
			this._listView.TabIndex = 1;
			this._listView.UseCompatibleStateImageBehavior = false;
			this._listView.View = System.Windows.Forms.View.Details;
			this._listView.VirtualMode = true;
			this._listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListView_ColumnClick);
			this._listView.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.ListView_DrawColumnHeader);
			this._listView.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.ListView_DrawItem);
			this._listView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ListView_ItemDrag);
			this._listView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.ListView_RetrieveVirtualItem);
			this._listView.SearchForVirtualItem += new System.Windows.Forms.SearchForVirtualItemEventHandler(this.ListView_SearchForVirtualItem);
			this._listView.SelectedIndexChanged += new System.EventHandler(this.ListView_SelectedIndexChanged);
			this._listView.DragDrop += new System.Windows.Forms.DragEventHandler(this.ListView_DragDrop);
			this._listView.DragEnter += new System.Windows.Forms.DragEventHandler(this._listView_DragEnter);
			this._listView.DragOver += new System.Windows.Forms.DragEventHandler(this.ListView_DragOver);
			this._listView.DragLeave += new System.EventHandler(this._listView_DragLeave);
			this._listView.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.ListView_GiveFeedback);
			this._listView.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ListView_QueryContinueDrag);
			this._listView.DoubleClick += new System.EventHandler(this.ListView_DoubleClick);
			this._listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ListView_KeyDown);
			this._listView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ListView_KeyPress);
			this._listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseClick);
			this._listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ListView_MouseDoubleClick);
			// 
			// _componentSettingsListView
			// 
			this._componentSettingsListView.ListView = this._listView;
			// 
			// ControlList
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._listView);
			this.Name = "ControlList";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
