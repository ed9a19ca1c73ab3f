/*
 * Generic event handler that receives the sender and a TypedCancelEventArgs<T>.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public delegate void CancelEventHandler<T>(object sender, TypedCancelEventArgs<T> e);
}
