/*
 * Plugin contract returning a DeletionConfirmationResult for a params array of deletable objects,
 * so it can also be called with none; the contravariant in parameter lets a confirmer for a base
 * type stand in for a derived one.
 */
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginDeletionConfirmer<in TObject> : IPlugin
        where TObject : IUserDeletableObject
    {
        DeletionConfirmationResult CanDelete(params TObject[] objects);
    }
}
