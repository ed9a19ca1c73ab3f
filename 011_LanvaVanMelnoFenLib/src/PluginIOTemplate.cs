/*
 * Base for an import or export plugin built on a TControl. Subclasses implement Execute. Available
 * starts true and only subclasses can change it.
 */
using System.Windows.Forms;

using MelnoFen.Kernel.Attributes;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class PluginIOTemplate<TControl> : TemplatePluginControl<TControl>, IPluginControlImportExport where TControl : Control, new()
    {
        [Requirement]
        public IPluginModelFacade PluginModelFacade
        {
            get;
            set;
        }

        public bool Available { get; protected set; }

        protected PluginIOTemplate()
        {
            Available = true;
        }

        public abstract void Execute();
    }
}
