/*
 * Keeps a checkable "Verdichtet" button in step with the ShowCompressed flag of the assigned
 * control. A click writes the button state into the control, and assigning a control copies its
 * flag into the button. The constructor adds the strip to the given container, so that container
 * disposes it.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Werkzeugleiste, die die verdichtete Darstellung ein- und ausschaltet. </summary>
    public class ToolStripCompressed : ToolStrip
    {
        private readonly ToolStripButton _buttonCompressed = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Text, Text = "Verdichtet", ToolTipText = "Zeilen je Beleg, Konto und Seite zusammenfassen", CheckOnClick = true, Name = "_buttonCompressed" };
        private ISettingCompressed _control;

        public ToolStripCompressed(IContainer container)
        {
            container.Add(this);
            Items.Add(_buttonCompressed);
            // Because of the null check, a toggle with no control assigned, or one fired while
            // Control is being set, changes nothing.
            _buttonCompressed.CheckedChanged += (sender, e) => { if (_control != null) _control.ShowCompressed = _buttonCompressed.Checked; };
        }

        /// <summary> Das Steuerelement, das verdichtet zeigt; die Schaltfläche übernimmt seinen Stand. </summary>
        [DefaultValue(null)]
        public ISettingCompressed Control
        {
            get => _control;
            set
            {
                // Clearing _control first stops the CheckedChanged handler from writing the button
                // state back while the button is being synced. A null value leaves the button
                // unchecked.
                _control = null;
                _buttonCompressed.Checked = value != null && value.ShowCompressed;
                _control = value;
            }
        }
    }
}
