/*
 * An editor hands back its current value as an untyped object.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public interface IEditor
    {
        object GetValue();
    }
}
