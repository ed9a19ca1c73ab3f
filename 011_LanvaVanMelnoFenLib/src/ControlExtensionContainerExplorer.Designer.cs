using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	partial class ControlExtensionContainerExplorer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		SplitContainer _splitContainer;
		ListView _listView;
		Panel _panel;
		ImageList _imageList = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			_splitContainer = new SplitContainer();
			_listView = new ListView();
			_imageList = new ImageList(this.components);
			_panel = new Panel();
			ColumnHeader columnHeader = new ColumnHeader();
			_splitContainer.Panel1.SuspendLayout();
			_splitContainer.Panel2.SuspendLayout();
			_splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// _splitContainer
			// 
			_splitContainer.Dock = DockStyle.Fill;
			_splitContainer.FixedPanel = FixedPanel.Panel1;
			_splitContainer.Location = new Point(0, 0);
			_splitContainer.Name = "_splitContainer";
			// 
			// _splitContainer.Panel1
			// 
			_splitContainer.Panel1.Controls.Add(_listView);
			// 
			// _splitContainer.Panel2
			// 
			_splitContainer.Panel2.Controls.Add(_panel);
			_splitContainer.Size = new System.Drawing.Size(600, 400);
			_splitContainer.SplitterDistance = 200;
			_splitContainer.TabIndex = 0;
			// 
			// _listView
			// 
			_listView.BorderStyle = BorderStyle.None;
			_listView.Columns.AddRange(new ColumnHeader[] { columnHeader });
			_listView.Dock = DockStyle.Fill;
			_listView.FullRowSelect = true;
			_listView.HeaderStyle = ColumnHeaderStyle.None;
			_listView.HideSelection = false;
			_listView.Location = new Point(0, 0);
			_listView.MultiSelect = false;
			_listView.Name = "_listView";
			_listView.ShowItemToolTips = true;
			_listView.Size = new Size(200, 400);
			_listView.SmallImageList = _imageList;
			_listView.TabIndex = 1;
			_listView.UseCompatibleStateImageBehavior = false;
			_listView.View = View.Details;
			_listView.Resize += new System.EventHandler(this._listView_Resize);
			_listView.SelectedIndexChanged += new System.EventHandler(this._listView_SelectedIndexChanged);
			// 
			// _imageList
			// 
			_imageList.ColorDepth = ColorDepth.Depth8Bit;
			_imageList.ImageSize = new Size(16, 16);
			_imageList.TransparentColor = Color.Transparent;
			// 
			// _panel
			// 
			_panel.Dock = DockStyle.Fill;
			_panel.Location = new Point(0, 0);
			_panel.Name = "_panel";
			_panel.Padding = new Padding(8);
			_panel.Size = new Size(396, 400);
			_panel.TabIndex = 0;
			// 
			// ControlExtensionContainerExplorer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(_splitContainer);
			this.Name = "ControlExtensionContainerExplorer";
			this.Size = new System.Drawing.Size(600, 400);
			_splitContainer.Panel1.ResumeLayout(false);
			_splitContainer.Panel2.ResumeLayout(false);
			_splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
