/*
 * Abstract plugin base over TemplatePluginControlContext for IUserCreatedObject classes and
 * ControlStandard controls with parameterless constructors, which adds an IPluginModelFacade
 * property marked as a Requirement.
 */
using MelnoFen.Kernel.Attributes;

namespace LanvaVan.MelnoFen.Lib.Plugins
{
    public abstract class TemplatePluginEditUserRestrictions<TObject, TControl> : TemplatePluginControlContext<TObject, TControl> 
        where TObject : class, IUserCreatedObject 
        where TControl : ControlStandard, new()
    {
        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        protected TemplatePluginEditUserRestrictions()
        {
        }
    }
}
