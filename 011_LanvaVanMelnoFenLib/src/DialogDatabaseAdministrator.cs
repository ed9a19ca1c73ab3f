/*
 * Asks for a database administrator's name and password in a two-row table inside the dialog's
 * content panel and exposes both as read-only text. Whether the dialog can be accepted depends
 * only on the name.
 */
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.DatabaseCreationAndMigration
{
    /// <summary> Fragt die Zugangsdaten eines Datenbankadministrators ab. OK ist möglich, sobald ein Benutzer angegeben ist. </summary>
    public class DialogDatabaseAdministrator : FormDialog
    {
        private readonly TextBox _textBoxAdministrator = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _textBoxPassword = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };

        public DialogDatabaseAdministrator()
        {
            Text = "Datenbankadministrator";
            var table = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, RowCount = 2, Height = 60 };
            // The first column is fixed at 120 pixels for the labels; the second takes the rest
            // for the text boxes.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.Controls.Add(new Label { Text = "Administrator", Anchor = AnchorStyles.Left, AutoSize = true }, 0, 0);
            table.Controls.Add(_textBoxAdministrator, 1, 0);
            table.Controls.Add(new Label { Text = "Passwort", Anchor = AnchorStyles.Left, AutoSize = true }, 0, 1);
            table.Controls.Add(_textBoxPassword, 1, 1);
            _panelContent.Controls.Add(table);
            AcceptOnEnter = true;
            // Only the name triggers a re-check, since the password never affects whether the
            // dialog can be accepted.
            _textBoxAdministrator.TextChanged += (sender, e) => UpdateCanAccept();
        }

        public string Administrator => _textBoxAdministrator.Text;

        public string Password => _textBoxPassword.Text;

        protected override void UpdateCanAccept()
        {
            // Whitespace-only input counts as missing; an empty password is accepted.
            if (string.IsNullOrWhiteSpace(Administrator))
            {
                CanNotAccept("Bitte einen Benutzer mit den nötigen Rechten angeben.");
            }
            else
            {
                CanAccept(string.Empty);
            }
        }
    }
}
