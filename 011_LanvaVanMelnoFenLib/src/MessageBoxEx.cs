/*
 * Shows a standard message box owned by the application's active form when there is one, so the
 * box stays in front of it; the shorter overload makes the first button the default.
 */
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Zeigt Meldungen vor dem aktiven Fenster der Anwendung. </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            // ActiveForm is null when no form of this application has focus, and the box is then
            // shown without an owner.
            var owner = Form.ActiveForm;
            return owner == null
                ? MessageBox.Show(text, caption, buttons, icon, defaultButton)
                : MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }
}
