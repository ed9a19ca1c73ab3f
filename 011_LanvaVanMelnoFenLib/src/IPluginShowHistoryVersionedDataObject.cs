/*
 * Plugin contract with one generic method that shows the changes of a versioned object under a
 * caption.
 */
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginShowHistoryVersionedDataObject : IPlugin
    {
        /// <summary>
        /// TData appears only in the constraints, so C# cannot infer it; callers must supply both
        /// type arguments explicitly.
        /// </summary>
        void ShowChanges<TVersioned, TData>(TVersioned t, string caption)
           where TVersioned : IVersionedDataObject<TData>
           where TData : class, IUserCreatedObject;
    }
}
