namespace LanvaVan.MelnoFen.Lib
{
	partial class FormDialogSelectReport
	{
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.Windows.Forms.TableLayoutPanel _tableLayoutPanelContent;
		private ControlReport _controlReport;

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._tableLayoutPanelContent = new System.Windows.Forms.TableLayoutPanel();
			this._controlReport = new LanvaVan.MelnoFen.Lib.ControlReport();
			this._panelContent.SuspendLayout();
			this._tableLayoutPanelContent.SuspendLayout();
			this.SuspendLayout();
			// 
			// _panelButtons
			// 
			this._panelButtons.Size = new System.Drawing.Size(488, 40);
			// 
			// _panelContent
			// 
			this._panelContent.Controls.Add(this._tableLayoutPanelContent);
			this._panelContent.Size = new System.Drawing.Size(488, 124);
			// 
			// _tableLayoutPanelContent
			// 
			this._tableLayoutPanelContent.ColumnCount = 2;
			this._tableLayoutPanelContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
			this._tableLayoutPanelContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._tableLayoutPanelContent.Controls.Add(this._controlReport, 0, 0);
			this._tableLayoutPanelContent.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tableLayoutPanelContent.Location = new System.Drawing.Point(8, 16);
			this._tableLayoutPanelContent.Name = "_tableLayoutPanelContent";
			this._tableLayoutPanelContent.RowCount = 2;
			this._tableLayoutPanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
			this._tableLayoutPanelContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this._tableLayoutPanelContent.Size = new System.Drawing.Size(472, 100);
			this._tableLayoutPanelContent.TabIndex = 0;
			this._tableLayoutPanelContent.SetColumnSpan(this._controlReport, 2);
			// 
			// _controlReport
			// 
			this._controlReport.ContextMain = null;
			this._controlReport.DefaultContextMenuStrip = null;
			this._controlReport.Dock = System.Windows.Forms.DockStyle.Fill;
			this._controlReport.Location = new System.Drawing.Point(0, 0);
			this._controlReport.Margin = new System.Windows.Forms.Padding(0);
			this._controlReport.Name = "_controlReport";
			this._controlReport.Size = new System.Drawing.Size(472, 24);
			this._controlReport.TabIndex = 0;
			// 
			// FormDialogSelectReport
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CanAcceptDialog = true;
			this.ClientSize = new System.Drawing.Size(488, 186);
			this.Name = "FormDialogSelectReport";
			this.Text = "Auswahl Druckvariante";
			this._panelContent.ResumeLayout(false);
			this._tableLayoutPanelContent.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
