/*
 * Puts a "Spalten" drop-down button on a tool strip and hands that button to a
 * ToggleVisibleColumnsDropDownManager. ControlColumnVisibility only passes the table through to
 * the manager's ControlToggle. The strip owns the manager and disposes it along with itself.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Werkzeugleiste mit dem Menü "Spalten", das Spalten einer Tabelle ein- und ausblendet. </summary>
    public class ToolStripColumnVisibility : ToolStrip
    {
        private readonly ToolStripDropDownButton _dropDownButtonColumns = new ToolStripDropDownButton { DisplayStyle = ToolStripItemDisplayStyle.Text, Text = "Spalten", Name = "_dropDownButtonColumns" };
        private readonly ToggleVisibleColumnsDropDownManager _manager = new ToggleVisibleColumnsDropDownManager();

        public ToolStripColumnVisibility()
        {
            Items.Add(_dropDownButtonColumns);
            // The manager receives the button only after it has been added to Items.
            _manager.DropDownItem = _dropDownButtonColumns;
        }

        [DefaultValue(null)]
        public ISettingColumns ControlColumnVisibility
        {
            get => _manager.ControlToggle;
            set => _manager.ControlToggle = value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The manager is released only on explicit disposal, because it belongs to this
                // strip.
                _manager.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
