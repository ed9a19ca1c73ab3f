/*
 * Keeps a menu item's drop-down open while the mouse is over it: entering turns AutoClose off, and
 * leaving turns it back on and hides the drop-down. Assigning ToolStripDropDownItem moves the two
 * mouse handlers from the old item's DropDown to the new one.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    public class ComponentDropDownOpener : Component
    {
        private ToolStripDropDownItem _toolStripDropDownItem;

        private IContainer components;

        [DefaultValue(null)]
        [Category("Data")]
        [Description("Der Menüeintrag, dessen Untermenü offen gehalten werden soll")]
        public ToolStripDropDownItem ToolStripDropDownItem
        {
            get => _toolStripDropDownItem;
            // Re-assigning the same item is ignored, so handlers are never attached twice; null
            // just detaches from the old item.
            set
            {
                if (value != _toolStripDropDownItem)
                {
                    if (_toolStripDropDownItem != null)
                    {
                        UnregisterEvents();
                    }

                    _toolStripDropDownItem = value;

                    if (_toolStripDropDownItem != null)
                    {
                        RegisterEvents();
                    }
                }
            }
        }

        public ComponentDropDownOpener(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        public ComponentDropDownOpener()
        {
            InitializeComponent();
        }

        /// <summary>
        /// While AutoClose is off, clicks elsewhere do not close the drop-down.
        /// </summary>
        private void DropDown_MouseEnter(object sender, System.EventArgs e)
        {
            ToolStripDropDownItem.DropDown.AutoClose = false;
        }

        /// <summary>
        /// Leaving closes it at once rather than waiting for another click.
        /// </summary>
        private void DropDown_MouseLeave(object sender, System.EventArgs e)
        {
            ToolStripDropDownItem.DropDown.AutoClose = true;

            ToolStripDropDownItem.HideDropDown();
        }

        /// <summary>
        /// Handlers attach to the DropDown instance the item has at this moment; a DropDown the
        /// item gets later is not watched.
        /// </summary>
        private void RegisterEvents()
        {
            ToolStripDropDownItem.DropDown.MouseEnter += DropDown_MouseEnter;
            ToolStripDropDownItem.DropDown.MouseLeave += DropDown_MouseLeave;
        }

        private void UnregisterEvents()
        {
            ToolStripDropDownItem.DropDown.MouseEnter -= DropDown_MouseEnter;
            ToolStripDropDownItem.DropDown.MouseLeave -= DropDown_MouseLeave;
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
