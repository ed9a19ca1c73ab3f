/*
 * Distinguishes adding from deleting, visible only inside this library.
 */
namespace LanvaVan.MelnoFen.Lib
{
    internal enum ActionMode
    {
        Add,
        Delete
    }
}
