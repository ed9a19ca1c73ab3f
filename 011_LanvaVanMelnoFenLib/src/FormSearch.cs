/*
 * A small topmost search prompt: a labelled text box inside the content panel, with Search (OK)
 * and Cancel buttons. Enter triggers Search through AcceptButton and Escape triggers Cancel. The
 * caller reads SearchText after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	public class FormSearch : FormTool
	{
		private System.ComponentModel.IContainer components;
		private Panel _panelButtons;
		private FlowLayoutPanel _flowLayoutPanel;
		private Button _buttonSearch;
		private Label _label;
		private GroupBox _groupBox;
		private Button _buttonCancel;
		private TextBox _textBox;

		public FormSearch()
		{
			InitializeComponent();
		}

		public string SearchText
		{
			get => _textBox.Text;
			set => _textBox.Text = value;
		}

		private void FormSearch_Activated(object sender, EventArgs e)
		{
			// Focus goes back to the text box every time the window is activated, so typing lands
			// there even after switching away and back.
			ActiveControl = _textBox;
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
			_panelButtons = new System.Windows.Forms.Panel();
			_flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			_buttonSearch = new System.Windows.Forms.Button();
			_buttonCancel = new System.Windows.Forms.Button();
			_label = new System.Windows.Forms.Label();
			_groupBox = new System.Windows.Forms.GroupBox();
			_textBox = new System.Windows.Forms.TextBox();
			_panelContent.SuspendLayout();
			_panelButtons.SuspendLayout();
			_flowLayoutPanel.SuspendLayout();
			_groupBox.SuspendLayout();
			SuspendLayout();
			// 
			// _panelContent
			// 
			_panelContent.Controls.Add(_groupBox);
			_panelContent.Size = new System.Drawing.Size(294, 74);
			// 
			// _panelButtons
			// 
			_panelButtons.Controls.Add(_flowLayoutPanel);
			_panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			_panelButtons.Location = new System.Drawing.Point(0, 74);
			_panelButtons.Name = "_panelButtons";
			_panelButtons.Padding = new System.Windows.Forms.Padding(4);
			_panelButtons.Size = new System.Drawing.Size(294, 38);
			_panelButtons.TabIndex = 5;
			// 
			// _flowLayoutPanel
			// 
			_flowLayoutPanel.Controls.Add(_buttonSearch);
			_flowLayoutPanel.Controls.Add(_buttonCancel);
			_flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			_flowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			_flowLayoutPanel.Location = new System.Drawing.Point(4, 4);
			_flowLayoutPanel.Name = "_flowLayoutPanel";
			_flowLayoutPanel.Size = new System.Drawing.Size(286, 30);
			_flowLayoutPanel.TabIndex = 1;
			// 
			// _buttonSearch
			// 
			_buttonSearch.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			_buttonSearch.DialogResult = System.Windows.Forms.DialogResult.OK;
			_buttonSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			_buttonSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			_buttonSearch.Location = new System.Drawing.Point(187, 3);
			_buttonSearch.Name = "_buttonSearch";
			_buttonSearch.Size = new System.Drawing.Size(96, 24);
			_buttonSearch.TabIndex = 2;
			_buttonSearch.Text = "Suchen";
			// 
			// _buttonCancel
			// 
			_buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			_buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			_buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			_buttonCancel.Location = new System.Drawing.Point(85, 3);
			_buttonCancel.Name = "_buttonCancel";
			_buttonCancel.Size = new System.Drawing.Size(96, 24);
			_buttonCancel.TabIndex = 3;
			_buttonCancel.Text = "Abbrechen";
			// 
			// _label
			// 
			_label.Location = new System.Drawing.Point(6, 20);
			_label.Name = "_label";
			_label.Size = new System.Drawing.Size(96, 21);
			_label.TabIndex = 0;
			_label.Text = "Suchtext:";
			_label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _groupBox
			// 
			_groupBox.Controls.Add(_textBox);
			_groupBox.Controls.Add(_label);
			_groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			_groupBox.Location = new System.Drawing.Point(8, 8);
			_groupBox.Name = "_groupBox";
			_groupBox.Size = new System.Drawing.Size(278, 58);
			_groupBox.TabIndex = 0;
			_groupBox.TabStop = false;
			_groupBox.Text = "Suchkriterien";
			// 
			// _textBox
			// 
			_textBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			_textBox.Location = new System.Drawing.Point(104, 20);
			_textBox.Name = "_textBox";
			_textBox.Size = new System.Drawing.Size(164, 20);
			_textBox.TabIndex = 2;
			// 
			// FormSearch
			// 
			AcceptButton = _buttonSearch;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			CancelButton = _buttonCancel;
			ClientSize = new System.Drawing.Size(294, 112);
			Controls.Add(_panelButtons);
			MinimumSize = new System.Drawing.Size(300, 100);
			Name = "FormSearch";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Suchen";
			TopMost = true;
			Activated += new EventHandler(FormSearch_Activated);
			Controls.SetChildIndex(_panelButtons, 0);
			Controls.SetChildIndex(_panelContent, 0);
			_panelContent.ResumeLayout(false);
			_panelButtons.ResumeLayout(false);
			_flowLayoutPanel.ResumeLayout(false);
			_groupBox.ResumeLayout(false);
			_groupBox.PerformLayout();
			ResumeLayout(false);
		}
	}
}
