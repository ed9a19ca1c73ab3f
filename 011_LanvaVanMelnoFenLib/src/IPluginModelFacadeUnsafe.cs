using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Zugriff der Modelle untereinander, ohne die Prüfungen der Fassade. </summary>
    public interface IPluginModelFacadeUnsafe : IPlugin
    {
        void Load<T>() where T : class, IUserCreatedObject;

        T Lookup<T>(int id) where T : class, IUserCreatedObject;
    }
}
