/*
 * Extension that adds an IsRunning flag and a CanCancel query.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public interface ICancableExtension : IExtension
    {
        bool IsRunning { get; }
        bool CanCancel();
    }
}
