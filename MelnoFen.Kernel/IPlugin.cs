namespace MelnoFen.Kernel.Interfaces
{
    /// <summary> Kennzeichnet ein Plugin, das vom MicroKernel erzeugt und verwaltet wird. </summary>
    public interface IPlugin
    {
    }
}
