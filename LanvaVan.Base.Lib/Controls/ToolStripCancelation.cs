/*
 * Adds two check buttons to a tool strip that switch ShowCancelation and StrikeoutCancelation on
 * the assigned ISettingCancelation control. Clicking a button writes its state to the control.
 * Assigning a control works the other way and copies its state into the buttons.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Werkzeugleiste, die Stornos ein- und ausblendet und durchstreicht. </summary>
    public class ToolStripCancelation : ToolStrip
    {
        private readonly ToolStripButton _buttonShowCancelation = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Text, Text = "Stornos", ToolTipText = "Stornos und stornierte Buchungen zeigen", CheckOnClick = true, Name = "_buttonShowCancelation" };
        private readonly ToolStripButton _buttonStrikeoutCancelation = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Text, Text = "durchgestrichen", ToolTipText = "Stornos und stornierte Buchungen durchstreichen", CheckOnClick = true, Name = "_buttonStrikeoutCancelation" };
        private ISettingCancelation _control;

        public ToolStripCancelation(IContainer container)
        {
            // Registered with the designer container, which disposes it along with its other
            // components.
            container.Add(this);
            Items.AddRange(new ToolStripItem[] { _buttonShowCancelation, _buttonStrikeoutCancelation });
            // Does nothing until a control is assigned.
            _buttonShowCancelation.CheckedChanged += (sender, e) => { if (_control != null) _control.ShowCancelation = _buttonShowCancelation.Checked; };
            _buttonStrikeoutCancelation.CheckedChanged += (sender, e) => { if (_control != null) _control.StrikeoutCancelation = _buttonStrikeoutCancelation.Checked; };
        }

        /// <summary> Das Steuerelement, dessen Stornos geschaltet werden; die Schaltflächen übernehmen seinen Stand. </summary>
        [DefaultValue(null)]
        public ISettingCancelation Control
        {
            get => _control;
            set
            {
                // Cleared first so that the CheckedChanged handlers, which skip a null control, do
                // not write the new button states back while syncing. A null value leaves both
                // buttons unchecked.
                _control = null;
                _buttonShowCancelation.Checked = value != null && value.ShowCancelation;
                _buttonStrikeoutCancelation.Checked = value != null && value.StrikeoutCancelation;
                _control = value;
            }
        }
    }
}
