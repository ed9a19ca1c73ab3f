namespace LanvaVan.MelnoFen.Lib
{
  partial class ControlExtensionEditableContainer
  {
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
      this._controlExtensionContainer = new ControlExtensionContainer();
      this.SuspendLayout();
      // 
      // _controlExtensionContainer
      // 
      this._controlExtensionContainer.AutoSize = true;
      this._controlExtensionContainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this._controlExtensionContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this._controlExtensionContainer.Location = new System.Drawing.Point(0, 0);
      this._controlExtensionContainer.MinimumSize = new System.Drawing.Size(200, 200);
      this._controlExtensionContainer.Name = "_controlExtensionContainer";
      this._controlExtensionContainer.Padding = new System.Windows.Forms.Padding(0, 0, 8, 0);
      this._controlExtensionContainer.Size = new System.Drawing.Size(200, 200);
      this._controlExtensionContainer.TabIndex = 0;
      this._controlExtensionContainer.BeforeSelectedChanged += new System.ComponentModel.CancelEventHandler(this.ControlExtensionContainer_BeforeSelectedChanged);
      this._controlExtensionContainer.SelectedChanged += new System.EventHandler(this.ControlExtensionContainer_SelectedChanged);
      // 
      // ControlExtensionEditableContainer
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this._controlExtensionContainer);
      this.MinimumSize = new System.Drawing.Size(200, 200);
      this.Name = "ControlExtensionEditableContainer";
      this.Size = new System.Drawing.Size(200, 200);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private ControlExtensionContainer _controlExtensionContainer;
  }
}
