/*
 * Builds a two-row form for a login name and a masked password, places it in the base dialog's
 * content panel, and exposes both texts. Every change of the login text re-runs UpdateCanAccept,
 * which blocks accepting while the name is blank. The password is not checked here, so an empty
 * one can be accepted. Enter accepts, and cancelling asks nothing.
 */
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Fragt Anmeldename und Passwort ab. </summary>
    public class DialogLogin : FormDialog
    {
        private readonly TextBox _textBoxLogin = new TextBox { Dock = DockStyle.Fill, MaxLength = 32, Name = "_textBoxLogin" };
        private readonly TextBox _textBoxPassword = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true, Name = "_textBoxPassword" };

        public DialogLogin()
        {
            Text = FormMain.PRODUCT_NAME + " - Anmeldung";
            AskBeforeCancel = false;
            AcceptOnEnter = true;
            var table = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, RowCount = 2, Height = 60 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.Controls.Add(new Label { Text = "Anmeldename", Anchor = AnchorStyles.Left, AutoSize = true }, 0, 0);
            table.Controls.Add(_textBoxLogin, 1, 0);
            table.Controls.Add(new Label { Text = "Passwort", Anchor = AnchorStyles.Left, AutoSize = true }, 0, 1);
            table.Controls.Add(_textBoxPassword, 1, 1);
            _panelContent.Controls.Add(table);
            // Only the login box is wired, because acceptance depends on the name alone.
            _textBoxLogin.TextChanged += (sender, e) => UpdateCanAccept();
        }

        public string Login
        {
            get => _textBoxLogin.Text;
            set => _textBoxLogin.Text = value;
        }

        public string Password => _textBoxPassword.Text;

        protected override void UpdateCanAccept()
        {
            // Whitespace-only names count as empty, so "  " keeps the dialog from accepting and
            // shows the message.
            if (string.IsNullOrWhiteSpace(Login))
            {
                CanNotAccept("Bitte den Anmeldenamen eingeben.");
            }
            else
            {
                CanAccept(string.Empty);
            }
        }
    }
}
