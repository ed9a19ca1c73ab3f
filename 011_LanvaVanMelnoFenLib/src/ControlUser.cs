/*
 * A WinForms user control that arranges text boxes for login, first name and surname in a
 * two-column table and exposes them as trimmed strings. Each text change in any box goes through
 * one handler to OnChanged from ControlStandard. Login starts read-only. ReadOnly toggles only the
 * two name boxes, and its getter reads the first-name box alone.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Dient zur Eingabe der Berechtigungsdaten (Vorname, Nachname, LogIn) eines (neuen) Nutzers
	/// </summary>
	public sealed class ControlUser : ControlStandard
	{
		IContainer components;
		TextBox _textBoxSurname;
		TextBox _textBoxName;
		TextBox _textBoxLogin;
		Label _labelSurname;
		Label _labelName;
		Label _labelLogin;
		TableLayoutPanel _tableLayoutPanel;

		/// <summary>
		/// All properties read the child fields that are created here, so they are usable only
		/// after construction.
		/// </summary>
		public ControlUser() => InitializeComponent();

		/// <summary>
		/// Gibt true bzw. false zurück, wenn das Feld schreibgeschützt ist bzw. beschrieben werden darf.
		/// </summary>
		public bool LoginReadOnly { get => _textBoxLogin.ReadOnly; set => _textBoxLogin.ReadOnly = value; }
		
		/// <summary>
		/// Gibt true bzw. false zurück, wenn beide Felder schreibgeschützt sind bzw. beschrieben werden dürfen.
		/// </summary>
		public bool ReadOnly { get => _textBoxName.ReadOnly; set => _textBoxName.ReadOnly = _textBoxSurname.ReadOnly = value; }

		/// <summary>
		/// Gibt den Vornamen des Nutzers zurück bzw. legt ihn fest.
		/// </summary>
		public string UserForeName { get => _textBoxName.Text.Trim(); set => _textBoxName.Text = value; }
		
		/// <summary>
		/// Gibt den Login des Nutzers zurück bzw. legt ihn fest.
		/// </summary>
		public string UserLogin { get => _textBoxLogin.Text.Trim(); set => _textBoxLogin.Text = value; }
		
		/// <summary>
		/// Gibt den Nachnamen des Nutzers zurück bzw. legt ihn fest.
		/// </summary>
		public string UserSurName { get => _textBoxSurname.Text.Trim(); set => _textBoxSurname.Text = value; }

		/// <summary>
		/// Leert alle Benutzereingabefelder.
		/// </summary>
		public void Clear()
		{
			// Each box whose text was not already empty raises TextChanged, so one Clear can call
			// OnChanged up to three times.
			_textBoxLogin.Clear();
			_textBoxName.Clear();
			_textBoxSurname.Clear();
		}

		void Control_TextChanged(object sender, System.EventArgs e) => OnChanged();

		#region Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Rows are login, first name and surname. The fourth row takes the extra height. The label
		/// column is fixed at 104 pixels. Login accepts 22 characters and the names accept 50.
		/// </summary>
		void InitializeComponent()
		{
			components = new Container();

			_textBoxSurname = new TextBox();
			_textBoxName = new TextBox();
			_textBoxLogin = new TextBox();
			_labelSurname = new Label();
			_labelName = new Label();
			_labelLogin = new Label();
			_tableLayoutPanel = new TableLayoutPanel();
			_tableLayoutPanel.SuspendLayout();
			SuspendLayout();

			_textBoxSurname.BackColor = System.Drawing.SystemColors.Window;
			_textBoxSurname.Dock = DockStyle.Fill;
			_textBoxSurname.Location = new System.Drawing.Point(104, 48);
			_textBoxSurname.Margin = new Padding(0);
			_textBoxSurname.MaxLength = 50;
			_textBoxSurname.Name = "_textBoxSurname";
			_textBoxSurname.Size = new System.Drawing.Size(296, 20);
			_textBoxSurname.TabIndex = 6;
			_textBoxSurname.TextChanged += new System.EventHandler(Control_TextChanged);

			_textBoxName.BackColor = System.Drawing.SystemColors.Window;
			_textBoxName.Dock = DockStyle.Fill;
			_textBoxName.Location = new System.Drawing.Point(104, 24);
			_textBoxName.Margin = new Padding(0);
			_textBoxName.MaxLength = 50;
			_textBoxName.Name = "_textBoxName";
			_textBoxName.Size = new System.Drawing.Size(296, 20);
			_textBoxName.TabIndex = 4;
			_textBoxName.TextChanged += new System.EventHandler(Control_TextChanged);

			_textBoxLogin.BackColor = System.Drawing.SystemColors.Window;
			_textBoxLogin.Dock = DockStyle.Fill;
			_textBoxLogin.Location = new System.Drawing.Point(104, 0);
			_textBoxLogin.Margin = new Padding(0);
			_textBoxLogin.MaxLength = 22;
			_textBoxLogin.Name = "_textBoxLogin";
			_textBoxLogin.ReadOnly = true;
			_textBoxLogin.Size = new System.Drawing.Size(296, 20);
			_textBoxLogin.TabIndex = 2;
			_textBoxLogin.TextChanged += new System.EventHandler(Control_TextChanged);

			_labelSurname.Dock = DockStyle.Fill;
			_labelSurname.Location = new System.Drawing.Point(0, 48);
			_labelSurname.Margin = new Padding(0, 0, 0, 4);
			_labelSurname.Name = "_labelSurname";
			_labelSurname.Size = new System.Drawing.Size(104, 20);
			_labelSurname.TabIndex = 5;
			_labelSurname.Text = "Nachname:";
			_labelSurname.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			_labelName.Dock = DockStyle.Fill;
			_labelName.Location = new System.Drawing.Point(0, 24);
			_labelName.Margin = new Padding(0, 0, 0, 4);
			_labelName.Name = "_labelName";
			_labelName.Size = new System.Drawing.Size(104, 20);
			_labelName.TabIndex = 3;
			_labelName.Text = "Vorname:";
			_labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			_labelLogin.Dock = DockStyle.Fill;
			_labelLogin.Location = new System.Drawing.Point(0, 0);
			_labelLogin.Margin = new Padding(0, 0, 0, 4);
			_labelLogin.Name = "_labelLogin";
			_labelLogin.Size = new System.Drawing.Size(104, 20);
			_labelLogin.TabIndex = 1;
			_labelLogin.Text = "Login:";
			_labelLogin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			_tableLayoutPanel.ColumnCount = 2;
			_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 104F));
			_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			_tableLayoutPanel.Controls.Add(_textBoxSurname, 1, 2);
			_tableLayoutPanel.Controls.Add(_labelLogin, 0, 0);
			_tableLayoutPanel.Controls.Add(_textBoxName, 1, 1);
			_tableLayoutPanel.Controls.Add(_labelName, 0, 1);
			_tableLayoutPanel.Controls.Add(_textBoxLogin, 1, 0);
			_tableLayoutPanel.Controls.Add(_labelSurname, 0, 2);
			_tableLayoutPanel.Dock = DockStyle.Fill;
			_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			_tableLayoutPanel.Name = "_tableLayoutPanel";
			_tableLayoutPanel.RowCount = 4;
			_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 24F));
			_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			_tableLayoutPanel.Size = new System.Drawing.Size(400, 72);
			_tableLayoutPanel.TabIndex = 1;

			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(_tableLayoutPanel);
			Name = "ControlUser";
			Size = new System.Drawing.Size(400, 72);
			_tableLayoutPanel.ResumeLayout(false);
			_tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}

		#endregion
	}
}
