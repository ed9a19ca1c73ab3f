using System;
using System.Windows.Forms;
using System.Drawing;

namespace LanvaVan.MelnoFen.Lib
{
    partial class ControlJobProgress
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ProgressBar _progressBar;
        private Label _labelTitle;
        private Button _buttonCancel;
        private Label _labelStatus;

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
            this._progressBar = new ProgressBar();
            this._labelTitle = new Label();
            this._buttonCancel = new Button();
            this._labelStatus = new Label();
            this.SuspendLayout();
            // 
            // _progressBar
            // 
            this._progressBar.Dock = DockStyle.Bottom;
            this._progressBar.Location = new Point(0, 36);
            this._progressBar.Name = "_progressBar";
            this._progressBar.Size = new Size(200, 10);
            this._progressBar.TabIndex = 0;
            // 
            // _labelTitle
            // 
            this._labelTitle.AutoEllipsis = true;
            this._labelTitle.Dock = DockStyle.Top;
            this._labelTitle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this._labelTitle.Location = new Point(0, 0);
            this._labelTitle.Name = "_labelTitle";
            this._labelTitle.Size = new Size(200, 13);
            this._labelTitle.TabIndex = 1;
            this._labelTitle.Text = "Titel";
            // 
            // _buttonCancel
            // 
            this._buttonCancel.AutoSize = true;
            this._buttonCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this._buttonCancel.Dock = DockStyle.Right;
            this._buttonCancel.Location = new Point(131, 13);
            this._buttonCancel.Name = "_buttonCancel";
            this._buttonCancel.Size = new Size(69, 23);
            this._buttonCancel.TabIndex = 3;
            this._buttonCancel.Text = "Abbrechen";
            this._buttonCancel.UseVisualStyleBackColor = true;
            this._buttonCancel.Click += new EventHandler(ButtonCancelClick);
            // 
            // _labelStatus
            // 
            this._labelStatus.AutoEllipsis = true;
            this._labelStatus.Dock = DockStyle.Fill;
            this._labelStatus.Location = new Point(0, 13);
            this._labelStatus.Name = "_labelStatus";
            this._labelStatus.Size = new Size(131, 23);
            this._labelStatus.TabIndex = 5;
            this._labelStatus.Text = "Status";
            this._labelStatus.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ControlJobProgress
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.Controls.Add(this._labelStatus);
            this.Controls.Add(this._buttonCancel);
            this.Controls.Add(this._labelTitle);
            this.Controls.Add(this._progressBar);
            this.Name = "ControlJobProgress";
            this.Size = new Size(200, 46);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
