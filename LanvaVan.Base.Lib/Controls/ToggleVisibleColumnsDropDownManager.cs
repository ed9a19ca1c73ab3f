/*
 * Attaches to a drop-down item and, each time it opens, lists the toggleable columns of
 * ControlToggle as check items, ticked for those in VisibleColumns. Checking or unchecking an item
 * writes a new VisibleColumns array back to ControlToggle. Closing on item clicks is cancelled, so
 * several columns can be toggled in one go. The DropDownItem setter moves the event handlers when
 * the item is replaced.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Füllt ein Ausklappmenü beim Öffnen mit den ausblendbaren Spalten einer Tabelle; ein Klick
    /// blendet die Spalte ein oder aus, und das Menü bleibt dabei offen.
    /// </summary>
    public class ToggleVisibleColumnsDropDownManager : Component
    {
        private ToolStripDropDownItem _dropDownItem;

        public ToggleVisibleColumnsDropDownManager()
        {
        }

        public ToggleVisibleColumnsDropDownManager(IContainer container)
        {
            // Registering with the container makes it dispose this component along with its other
            // components.
            container.Add(this);
        }

        [DefaultValue(null)]
        public ISettingColumns ControlToggle { get; set; }

        [DefaultValue(null)]
        public ToolStripDropDownItem DropDownItem
        {
            get => _dropDownItem;
            set
            {
                if (_dropDownItem != null)
                {
                    // Unhooks the previous item, so it no longer rebuilds its menu or blocks
                    // closing.
                    _dropDownItem.DropDownOpening -= DropDownItem_DropDownOpening;
                    _dropDownItem.DropDown.Closing -= DropDown_Closing;
                }
                _dropDownItem = value;
                if (_dropDownItem != null)
                {
                    _dropDownItem.DropDownOpening += DropDownItem_DropDownOpening;
                    _dropDownItem.DropDown.Closing += DropDown_Closing;
                    // Ohne einen Eintrag ließe sich das Menü nicht öffnen.
                    _dropDownItem.DropDownItems.Add(new ToolStripMenuItem());
                }
            }
        }

        private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            e.Cancel = e.CloseReason == ToolStripDropDownCloseReason.ItemClicked;
        }

        private void DropDownItem_DropDownOpening(object sender, System.EventArgs e)
        {
            // Rebuilt on every opening, so the list reflects the current columns. Without
            // ControlToggle it stays empty.
            _dropDownItem.DropDownItems.Clear();
            if (ControlToggle == null)
            {
                return;
            }
            var visible = ControlToggle.VisibleColumns;
            foreach (var column in ControlToggle.ToggableColumns)
            {
                // Checked is set before the handler is attached, so building the menu changes no
                // columns.
                var item = new ToolStripMenuItem(ControlToggle.GetCaption(column)) { Checked = visible.Contains(column), CheckOnClick = true, Tag = column };
                item.CheckedChanged += Item_CheckedChanged;
                _dropDownItem.DropDownItems.Add(item);
            }
        }

        private void Item_CheckedChanged(object sender, System.EventArgs e)
        {
            var item = (ToolStripMenuItem)sender;
            var column = (string)item.Tag;
            // The column is removed, then appended again if checked, so a newly shown column goes
            // to the end. For example, visible A, B plus a checked C gives A, B, C, and then
            // unchecking A gives B, C.
            var visible = ControlToggle.VisibleColumns.Where(c => c != column);
            ControlToggle.VisibleColumns = (item.Checked ? visible.Concat(new[] { column }) : visible).ToArray();
        }
    }
}
