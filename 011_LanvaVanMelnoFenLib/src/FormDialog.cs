/*
 * A base dialog form with a content panel for derived forms, a row of OK, Cancel and
 * expand/collapse buttons, and a status bar. OK starts disabled. Derived forms turn it on or off
 * through CanAccept, CanNotAccept or CanAcceptDialog, usually from UpdateCanAccept, which runs on
 * Load. A Cancel that does not come from a mouse press can ask for confirmation, and answering No
 * keeps the dialog open. The constructor raises the static FormCreated event with each new
 * instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    public class FormDialog : Form, INotifyPropertyChanged
    {
        private bool _canExpandAndCollapse;
        private bool _isExpanded;
        /// <summary>
        /// Set by a mouse press on Cancel and cleared after every Cancel click. While it is set,
        /// the confirmation is skipped, so only keyboard activation or PerformClick asks.
        /// </summary>
        private bool _mouseDown;
        private IContainer components;

        [DefaultValue(true)]
		public bool AskBeforeCancel { get; set; } = true;

		protected Panel _panelButtons;

        protected Panel _panelContent;

        private StatusBar _statusBar;

        protected Button _buttonOK;
        protected Button _buttonCancel;
        protected Button _buttonExpandAndCollapse;
        private FlowLayoutPanel _flowLayoutPanelButtons;

		protected FormDialog()
		{
			InitializeComponent();

			Load += FormDialog_Load;
			KeyDown += FormDialog_KeyDown;

			// Runs after the controls exist but before any derived constructor body, so handlers
			// see a form that derived classes have not configured yet.
			OnFormCreated(this, EventArgs.Empty);
		}

		public bool AcceptOnEnter
		{
			// Setting this to false clears AcceptButton even if some other button was assigned to
			// it.
			get => AcceptButton == _buttonOK;

			set => AcceptButton = value ? _buttonOK : null;
		}

        public bool CanAcceptDialog
        {
            get => _buttonOK.Enabled;
            set => _buttonOK.Enabled = value;
        }

        [DefaultValue(false)]
        [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
        public bool CanExpandAndCollapse
        {
            get => _canExpandAndCollapse;
            set
            {
	            _canExpandAndCollapse = value;
	            // The button is created hidden, so it appears only after this is set to true.
	            _buttonExpandAndCollapse.Visible = _canExpandAndCollapse;
            }
        }

		public bool IsAcceptable => _buttonOK.Enabled;

		public bool IsExpanded => _isExpanded;

		public string Status
        {
            get => _statusBar.Text;
            set => _statusBar.Text = value;
        }

		protected void CanAccept(string message)
		{
			_buttonOK.Enabled = true;
            Status = message;
		}

		protected void CanNotAccept(string message)
		{
            _buttonOK.Enabled = false;
            Status = message;
		}

		protected virtual void Collapse()
		{ }

		protected virtual void Expand()
		{ }

		protected override void OnLoad(EventArgs e)
		{
			// This runs before base.OnLoad raises Load, so the icon is already copied when
			// UpdateCanAccept runs.
			if (Modal && Owner != null)
			{
				Icon = Owner.Icon;
			}

			base.OnLoad(e);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			PropertyChanged?.Invoke(this, args);
		}

		protected virtual void UpdateCanAccept()
		{ }

		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			if (!_mouseDown && AskBeforeCancel && !ConfirmCancel())
			{
				// Clicking the button has already set the form's DialogResult to Cancel; resetting
				// it to None keeps the dialog open.
				DialogResult = DialogResult.None;
			}

			_mouseDown = false;
		}

		private void ButtonCancel_MouseDown(object sender, MouseEventArgs e)
		{
			_mouseDown = true;
		}

		private void ButtonExpandAndCollapse_Click(object sender, EventArgs e)
		{
			_isExpanded = !_isExpanded;

		    _buttonExpandAndCollapse.Text = _isExpanded ? @"<<<" : @">>>";

			if (_isExpanded)
				Expand();
			else
				Collapse();
		}

		private static bool ConfirmCancel() => MessageBox.Show
		(
			Resources.QuestionCancelText,
			Resources.QuestionCancelCaption,
			MessageBoxButtons.YesNo,
			MessageBoxIcon.Question,
			MessageBoxDefaultButton.Button1
		) == DialogResult.Yes;

		private void FormDialog_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyData)
			{
				// KeyPreview lets the form see these keys first. PerformClick goes through
				// ButtonCancel_Click without a mouse press, so the confirmation still applies.
				case Keys.Shift | Keys.Escape:
					_buttonCancel.PerformClick();
					e.Handled = true;
					break;
				case Keys.Alt | Keys.Enter:
					// The enabled check keeps Alt+Enter from accepting when OK is greyed out;
					// otherwise the key is left unhandled.
					if (_buttonOK.Enabled)
					{
						_buttonOK.PerformClick();
						e.Handled = true;
					}
					break;
			}
		}

		private void FormDialog_Load(object sender, EventArgs e)
		      {
			      UpdateCanAccept();
		      }

		public static event EventHandler FormCreated;

		private static void OnFormCreated(object sender, EventArgs e)
		{
			FormCreated?.Invoke(sender, e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
		    _statusBar = new StatusBar();
		    _buttonCancel = new Button();
		    _buttonOK = new Button();
		    _panelContent = new Panel();
		    _panelButtons = new Panel();
		    _flowLayoutPanelButtons = new FlowLayoutPanel();
		    _buttonExpandAndCollapse = new Button();
            _panelButtons.SuspendLayout();
		    _flowLayoutPanelButtons.SuspendLayout();
		    SuspendLayout();
		    // 
		    // statusBar
		    // 
		    _statusBar.Location = new Point(0, 164);
		    _statusBar.Name = "_statusBar";
		    _statusBar.Size = new Size(434, 22);
		    _statusBar.TabIndex = 1;
		    // 
		    // buttonCancel
		    // 
		    _buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		    _buttonCancel.DialogResult = DialogResult.Cancel;
		    _buttonCancel.FlatStyle = FlatStyle.System;
		    _buttonCancel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
		    _buttonCancel.Location = new Point(123, 3);
		    _buttonCancel.Name = "_buttonCancel";
		    _buttonCancel.Size = new Size(96, 24);
		    _buttonCancel.TabIndex = 1;
		    _buttonCancel.Text = @"Abbrechen";
		    _buttonCancel.Click += ButtonCancel_Click;
		    _buttonCancel.MouseDown += ButtonCancel_MouseDown;
		    // 
		    // buttonOK
		    // 
		    _buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		    _buttonOK.DialogResult = DialogResult.OK;
		    _buttonOK.Enabled = false;
		    _buttonOK.FlatStyle = FlatStyle.System;
		    _buttonOK.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte) (0)));
		    _buttonOK.Location = new Point(225, 3);
		    _buttonOK.Name = "_buttonOK";
		    _buttonOK.Size = new Size(96, 24);
		    _buttonOK.TabIndex = 2;
		    _buttonOK.Text = "OK";
		    // 
		    // panelContent
		    // 
		    _panelContent.Dock = DockStyle.Fill;
		    _panelContent.Location = new Point(0, 0);
		    _panelContent.Name = "_panelContent";
		    _panelContent.Padding = new Padding(8, 16, 8, 8);
		    _panelContent.Size = new Size(434, 124);
		    _panelContent.TabIndex = 1;
		    // 
		    // panelButtons
		    // 
		    _panelButtons.Controls.Add(_flowLayoutPanelButtons);
		    _panelButtons.Dock = DockStyle.Bottom;
		    _panelButtons.Location = new Point(0, 124);
		    _panelButtons.Name = "_panelButtons";
		    _panelButtons.Padding = new Padding(4);
		    _panelButtons.Size = new Size(434, 40);
		    _panelButtons.TabIndex = 2;
		    // 
		    // flowLayoutPanelButtons
		    // 
		    _flowLayoutPanelButtons.Controls.Add(_buttonExpandAndCollapse);
		    _flowLayoutPanelButtons.Controls.Add(_buttonOK);
		    _flowLayoutPanelButtons.Controls.Add(_buttonCancel);
		    _flowLayoutPanelButtons.Dock = DockStyle.Fill;
		    _flowLayoutPanelButtons.FlowDirection = FlowDirection.RightToLeft;
		    _flowLayoutPanelButtons.Location = new Point(4, 4);
		    _flowLayoutPanelButtons.Name = "_flowLayoutPanelButtons";
		    _flowLayoutPanelButtons.Size = new Size(426, 32);
		    _flowLayoutPanelButtons.TabIndex = 1;
		    // 
		    // buttonExpandAndCollapse
		    // 
		    _buttonExpandAndCollapse.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		    _buttonExpandAndCollapse.FlatStyle = FlatStyle.System;
		    _buttonExpandAndCollapse.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
		    _buttonExpandAndCollapse.Location = new Point(327, 3);
		    _buttonExpandAndCollapse.Name = "_buttonExpandAndCollapse";
		    _buttonExpandAndCollapse.Size = new Size(96, 24);
		    _buttonExpandAndCollapse.TabIndex = 3;
		    _buttonExpandAndCollapse.Text = @">>>";
		    _buttonExpandAndCollapse.Visible = false;
		    _buttonExpandAndCollapse.Click += ButtonExpandAndCollapse_Click;
		    // 
		    // FormDialog
		    // 
		    AutoScaleBaseSize = new Size(5, 13);
		    ClientSize = new Size(434, 186);
		    Controls.Add(_panelContent);
		    Controls.Add(_panelButtons);
		    Controls.Add(_statusBar);
		    FormBorderStyle = FormBorderStyle.FixedDialog;
		    KeyPreview = true;
		    MaximizeBox = false;
		    MinimizeBox = false;
		    MinimumSize = new Size(440, 225);
		    Name = "FormDialog";
		    StartPosition = FormStartPosition.CenterParent;
            _panelButtons.ResumeLayout(false);
		    _flowLayoutPanelButtons.ResumeLayout(false);
		    ResumeLayout(false);
		}
	}
}
