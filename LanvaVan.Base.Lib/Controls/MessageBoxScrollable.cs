/*
 * Shows text in a modal dialog with a read-only, scrollable multiline text box and German-labelled
 * buttons, and returns the DialogResult of the clicked button. Button sets other than YesNo,
 * YesNoCancel and OKCancel fall back to a single OK button.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Meldung, deren Text in einem Feld mit Bildlaufleiste steht, für lange Listen. </summary>
    public static class MessageBoxScrollable
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // Die Schaltflächen von links nach rechts, wie sie MessageBox zeigt.
            var results = buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No }
                : buttons == MessageBoxButtons.YesNoCancel ? new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }
                : buttons == MessageBoxButtons.OKCancel ? new[] { DialogResult.OK, DialogResult.Cancel }
                : new[] { DialogResult.OK };
            using (var form = new Form { Text = caption, Size = new Size(560, 400), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
                // Normalizes line breaks to CRLF, which the TextBox needs to show them. Converting
                // CRLF to LF first keeps existing CRLF pairs from becoming CR CR LF.
                var textBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n") };
                var controls = results.Select(r => new Button { DialogResult = r, Text = r == DialogResult.Yes ? "Ja" : r == DialogResult.No ? "Nein" : r == DialogResult.Cancel ? "Abbrechen" : "OK" }).ToArray();
                // The right-to-left flow places the first added control at the right edge, so
                // adding the buttons in reverse keeps the first result leftmost.
                panel.Controls.AddRange(controls.Reverse().ToArray<Control>());
                // Button1, Button2 and Button3 are 0, 256 and 512, which give indexes 0 to 2. The
                // index is clamped, so Button3 with OKCancel picks Cancel.
                form.AcceptButton = controls[System.Math.Min((int)defaultButton / 256, controls.Length - 1)];
                // The fill text box is added before the bottom panel, so docking lays out the
                // panel first and the text box takes the remaining space.
                form.Controls.Add(textBox);
                form.Controls.Add(panel);
                return form.ShowDialog(owner);
            }
        }
    }
}
