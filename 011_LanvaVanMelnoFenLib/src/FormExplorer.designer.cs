namespace LanvaVan.MelnoFen.Lib
{
	partial class FormExplorer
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

		protected System.Windows.Forms.Panel _panelLeft;
		protected System.Windows.Forms.Splitter _splitter;
		protected System.Windows.Forms.Panel _panelRight;

		#region Vom Komponenten-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this._panelLeft = new System.Windows.Forms.Panel();
			this._splitter = new System.Windows.Forms.Splitter();
			this._panelRight = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// _panelLeft
			// 
			this._panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this._panelLeft.Location = new System.Drawing.Point(0, 0);
			this._panelLeft.Name = "_panelLeft";
			this._panelLeft.Size = new System.Drawing.Size(267, 551);
			this._panelLeft.TabIndex = 0;
			// 
			// _splitter
			// 
			this._splitter.Location = new System.Drawing.Point(267, 0);
			this._splitter.MinExtra = 300;
			this._splitter.MinSize = 150;
			this._splitter.Name = "_splitter";
			this._splitter.Size = new System.Drawing.Size(3, 551);
			this._splitter.TabIndex = 1;
			this._splitter.TabStop = false;
			this._splitter.DoubleClick += new System.EventHandler(this.Splitter_DoubleClick);
			// 
			// _panelRight
			// 
			this._panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panelRight.Location = new System.Drawing.Point(270, 0);
			this._panelRight.Name = "_panelRight";
			this._panelRight.Size = new System.Drawing.Size(522, 551);
			this._panelRight.TabIndex = 2;
			// 
			// FormExplorer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(792, 573);
			this.Controls.Add(this._panelRight);
			this.Controls.Add(this._splitter);
			this.Controls.Add(this._panelLeft);
			this.Name = "FormExplorer";
			this.Controls.SetChildIndex(this._panelLeft, 0);
			this.Controls.SetChildIndex(this._splitter, 0);
			this.Controls.SetChildIndex(this._panelRight, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
