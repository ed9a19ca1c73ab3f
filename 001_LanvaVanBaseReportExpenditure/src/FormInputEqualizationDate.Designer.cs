using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanvaVan.Base.ReportExpenditure
{
    partial class FormInputEqualizationDate
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private IContainer components = null;
        private TableLayoutPanel _tableLayoutPanel;
        private Label _labelEqualizationDate;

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

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._controlDateEqualization = new LanvaVan.MelnoFen.Lib.ControlDatePicker();
            this._labelEqualizationDate = new System.Windows.Forms.Label();
            this._controlReport = new LanvaVan.MelnoFen.Lib.ControlReport();
            this._panelContent.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelButtons
            // 
            this._panelButtons.Location = new System.Drawing.Point(0, 139);
            this._panelButtons.Size = new System.Drawing.Size(484, 40);
            // 
            // _panelContent
            // 
            this._panelContent.Controls.Add(this._tableLayoutPanel);
            this._panelContent.Size = new System.Drawing.Size(484, 139);
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 3;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 104F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 96F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Controls.Add(this._controlDateEqualization, 1, 1);
            this._tableLayoutPanel.Controls.Add(this._labelEqualizationDate, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._controlReport, 0, 0);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(8, 16);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 3;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(468, 115);
            this._tableLayoutPanel.TabIndex = 0;
            // 
            // _controlDateEqualization
            // 
            this._controlDateEqualization.Dock = System.Windows.Forms.DockStyle.Fill;
            this._controlDateEqualization.Location = new System.Drawing.Point(104, 24);
            this._controlDateEqualization.Margin = new System.Windows.Forms.Padding(0);
            this._controlDateEqualization.MaxDate = new System.DateTime(9998, 12, 31, 0, 0, 0, 0);
            this._controlDateEqualization.MinDate = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
            this._controlDateEqualization.Name = "_controlDateEqualization";
            this._controlDateEqualization.Size = new System.Drawing.Size(96, 24);
            this._controlDateEqualization.TabIndex = 3;
            this._controlDateEqualization.TextNotAssigned = "-- fehlt --";
            // 
            // _labelEqualizationDate
            // 
            this._labelEqualizationDate.AutoSize = true;
            this._labelEqualizationDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this._labelEqualizationDate.Location = new System.Drawing.Point(0, 24);
            this._labelEqualizationDate.Margin = new System.Windows.Forms.Padding(0);
            this._labelEqualizationDate.Name = "_labelEqualizationDate";
            this._labelEqualizationDate.Size = new System.Drawing.Size(104, 24);
            this._labelEqualizationDate.TabIndex = 0;
            this._labelEqualizationDate.Text = "Ausgleichsdatum:";
            this._labelEqualizationDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _controlReport
            // 
            this._tableLayoutPanel.SetColumnSpan(this._controlReport, 3);
            this._controlReport.ContextMain = null;
            this._controlReport.DefaultContextMenuStrip = null;
            this._controlReport.Dock = System.Windows.Forms.DockStyle.Fill;
            this._controlReport.Location = new System.Drawing.Point(0, 0);
            this._controlReport.Margin = new System.Windows.Forms.Padding(0);
            this._controlReport.Name = "_controlReport";
            this._controlReport.Size = new System.Drawing.Size(468, 24);
            this._controlReport.TabIndex = 4;
            // 
            // FormInputEqualizationDate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CanAcceptDialog = true;
            this.ClientSize = new System.Drawing.Size(484, 201);
            this.MinimumSize = new System.Drawing.Size(500, 240);
            this.Name = "FormInputEqualizationDate";
            this.Text = "Ausgleichsdatum";
            this._panelContent.ResumeLayout(false);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private MelnoFen.Lib.ControlReport _controlReport;
        private MelnoFen.Lib.ControlDatePicker _controlDateEqualization;
    }
}
