/*
 * Event handler signature that takes the sender and a FormMenuItemEventArgs.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public delegate void FormMenuItemEventHandler(object sender, FormMenuItemEventArgs args);
}
