/*
 * Abstract base for confirming the deletion of one object type. It supplies the model facade
 * requirement, and subclasses decide through CanDelete on every object passed in one call.
 */
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Lib
{
    public abstract class TemplatePluginDeletionConfirmer<TObject> : Plugin, IPluginDeletionConfirmer<TObject> where TObject : IUserDeletableObject
    {
        #region Requirements

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        #endregion

        public abstract DeletionConfirmationResult CanDelete(params TObject[] objects);

    }
}
