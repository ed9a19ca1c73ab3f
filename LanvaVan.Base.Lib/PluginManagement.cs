/*
 * Registers a menu function that opens the management window. Its left side is a tree of mandatory
 * clients, each with its account types as child nodes. Its right side is a container holding the
 * extensions of the IPluginManagementControl and IPluginManagementControlMandatoryClient plugins.
 * Each node carries its client or account type in Tag, and selecting a node hands that object to
 * the container.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Das Verwaltungsfenster: links die Mandanten mit ihren Kontoarten, rechts die Ansichten der
    /// Verwaltungs-Plugins für das ausgewählte Objekt.
    /// </summary>
    public class PluginManagement : PluginFunction
    {
        public PluginManagement()
        {
            Caption = "Verwaltung...";
        }

        [Requirement]
        public IPluginMdi PluginMdi { get; set; }

        [Requirement]
        public IPluginMenu PluginMenu { get; set; }

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        public override void Init()
        {
            PluginMenu.Register("/x_system/5_management", this);
        }

        public override void Call(ArrayList context)
        {
            // With HideSelection false, the selected node stays highlighted while focus is in the
            // views on the right.
            var tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            var container = new ControlExtensionContextContainer { Dock = DockStyle.Fill };

            foreach (var client in PluginModelFacade.GetAvailable<IMandatoryClient>())
            {
                var node = tree.Nodes.Add(client.ToString());
                node.Tag = client;
                foreach (var type in client.GetAvailableAccountTypes())
                {
                    node.Nodes.Add(type.ToString()).Tag = type;
                }
            }

            // Both plugin kinds' extensions are put into one list before any node is selected.
            container.Add(Kernel.GetPlugins<IPluginManagementControl>().SelectMany(p => p.GetExtensions())
                                .Concat(Kernel.GetPlugins<IPluginManagementControlMandatoryClient>().SelectMany(p => p.GetExtensions()))
                                .ToList());
            // Set receives the node's Tag, which is a client for top-level nodes and an account
            // type for child nodes.
            tree.AfterSelect += (sender, e) => container.Set(e.Node.Tag);

            // The window becomes a child of the main MDI window; Show does not block, so Call
            // returns while the window stays open.
            new FormManagementExplorer(tree, container) { MdiParent = PluginMdi.MdiParent }.Show();
        }

        /// <summary> Das Explorer-Fenster mit dem Baum links und den Ansichten rechts. </summary>
        private class FormManagementExplorer : FormExplorer
        {
            public FormManagementExplorer(Control left, Control right)
            {
                Text = "Verwaltung";
                _panelLeft.Controls.Add(left);
                _panelRight.Controls.Add(right);
            }
        }
    }
}
