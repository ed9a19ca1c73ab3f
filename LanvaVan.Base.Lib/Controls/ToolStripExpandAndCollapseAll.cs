/*
 * Offers "+" and "−" buttons that call ExpandAll or CollapseAll on whatever
 * ISettingExpandAndCollapseAll is assigned when the button is clicked.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Werkzeugleiste, die alle Knoten eines Baumes auf- oder zuklappt. </summary>
    public class ToolStripExpandAndCollapseAll : ToolStrip
    {
        private readonly ToolStripButton _buttonExpandAll = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Text, Text = "+", ToolTipText = "Alle aufklappen", Name = "_buttonExpandAll" };
        private readonly ToolStripButton _buttonCollapseAll = new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.Text, Text = "−", ToolTipText = "Alle zuklappen", Name = "_buttonCollapseAll" };

        public ToolStripExpandAndCollapseAll()
        {
            Items.AddRange(new ToolStripItem[] { _buttonExpandAll, _buttonCollapseAll });
            // The property is read on every click, so the target can be replaced or cleared at any
            // time. With no target assigned, a click does nothing.
            _buttonExpandAll.Click += (sender, e) => ControlExpandAndCollapseAll?.ExpandAll();
            _buttonCollapseAll.Click += (sender, e) => ControlExpandAndCollapseAll?.CollapseAll();
        }

        [DefaultValue(null)]
        public ISettingExpandAndCollapseAll ControlExpandAndCollapseAll { get; set; }
    }
}
