/*
 * A report window that fills its content panel with a ControlReportNumberNameDescriptionObjects
 * list. It forwards the export, print and sort switches, the DemandExport and DemandPrint events,
 * Add and SetBackColor straight to that control, and keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	public class FormReportNumberNameDescriptionObjects : FormStandard
	{
		private System.ComponentModel.IContainer components;
		private Panel _panelContent;
		private ControlReportNumberNameDescriptionObjects _controlList;

		public FormReportNumberNameDescriptionObjects()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Handlers are attached to the inner control itself, so the sender they receive is
		/// whatever that control passes, not this form.
		/// </summary>
		public event EventHandler DemandExport
		{
			add => _controlList.DemandExport += value;
			remove => _controlList.DemandExport -= value;
		}

		public event EventHandler DemandPrint
		{
			add => _controlList.DemandPrint += value;
			remove => _controlList.DemandPrint -= value;
		}

		/// <summary>
		/// All three switches start as true, set when the inner control is built.
		/// </summary>
		public bool AllowExport
		{
			get => _controlList.AllowExport;
			set => _controlList.AllowExport = value;
		}

		public bool AllowPrint
		{
			get => _controlList.AllowPrint;
			set => _controlList.AllowPrint = value;
		}

		public bool AllowSort
		{
			get => _controlList.AllowSort;
			set => _controlList.AllowSort = value;
		}

		public void Add(INumberNameDescriptionObject[] objs)
		{
			_controlList.Add(objs);
		}

		public void SetBackColor(IEnumerable<INumberNameDescriptionObject> objs, Color color)
		{
			_controlList.SetBackColor(objs, color);
		}

		/// <summary>
		/// Disposes of the component and all of it's resources.
		/// </summary>
		/// <param name="disposing">
		/// Are we completely deallocating our resources?
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._panelContent = new System.Windows.Forms.Panel();
			this._controlList = new LanvaVan.MelnoFen.Lib.ControlReportNumberNameDescriptionObjects();
			this._panelContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// _panelContent
			// 
			this._panelContent.Controls.Add(this._controlList);
			this._panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panelContent.Location = new System.Drawing.Point(0, 0);
			this._panelContent.Name = "_panelContent";
			this._panelContent.Size = new System.Drawing.Size(1003, 539);
			this._panelContent.TabIndex = 3;
			// 
			// _controlList
			// 
			this._controlList.AllowExport = true;
			this._controlList.AllowPrint = true;
			this._controlList.AllowSort = true;
			this._controlList.ContextMain = null;
			this._controlList.DefaultContextMenuStrip = null;
			this._controlList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._controlList.Location = new System.Drawing.Point(0, 0);
			this._controlList.Name = "_controlList";
			this._controlList.Size = new System.Drawing.Size(1003, 539);
			this._controlList.TabIndex = 0;
			// 
			// FormReportNumberNameDescriptionObjects
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1003, 561);
			this.Controls.Add(this._panelContent);
			this.Name = "FormReportNumberNameDescriptionObjects";
			this.Text = "FormReportNumberNameDescriptionObjects";
			this.Controls.SetChildIndex(this._panelContent, 0);
			this._panelContent.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
