using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Tasten der Auswertungsfenster: F5 wertet aus, Strg+E exportiert, Strg+P druckt (über die
    /// Schaltflächen _buttonExecute, _buttonExport und _buttonPrint, wenn sie bereit sind), und
    /// Strg+Ziffer setzt den Fokus auf das so vielte Eingabefeld.
    /// </summary>
    public class ReportFormKeyEventHandler
    {
        private readonly Form _form;

        public ReportFormKeyEventHandler(Form form)
        {
            _form = form;
        }

        public void HandleKeyDown(KeyEventArgs e)
        {
            string name = null;
            if (e.KeyCode == Keys.F5 && e.Modifiers == Keys.None)
            {
                name = "_buttonExecute";
            }
            else if (e.KeyCode == Keys.E && e.Modifiers == Keys.Control)
            {
                name = "_buttonExport";
            }
            else if (e.KeyCode == Keys.P && e.Modifiers == Keys.Control)
            {
                name = "_buttonPrint";
            }
            var button = name == null ? null : _form.Controls.Find(name, true).OfType<Button>().FirstOrDefault();
            if (button != null && button.Enabled && button.Visible)
            {
                button.PerformClick();
                e.Handled = true;
            }
        }

        /// <summary> Setzt den Fokus auf das Eingabefeld mit der Nummer (ab 1) in der Tab-Reihenfolge. </summary>
        /// <returns> Ob es das Feld gibt und es den Fokus erhielt. </returns>
        public bool SelectNextControl(int index)
        {
            var control = GetInputControls(_form).Skip(index - 1).FirstOrDefault();
            return control != null && control.Focus();
        }

        private static IEnumerable<Control> GetInputControls(Control parent)
        {
            foreach (var control in parent.Controls.Cast<Control>().Where(c => c.Visible && c.Enabled).OrderBy(c => c.TabIndex))
            {
                if (control.TabStop && control.CanSelect && !(control is Button) && !(control is ContainerControl))
                {
                    yield return control;
                }
                foreach (var child in GetInputControls(control))
                {
                    yield return child;
                }
            }
        }
    }
}
