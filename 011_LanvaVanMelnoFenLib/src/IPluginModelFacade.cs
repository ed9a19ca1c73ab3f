namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Fassade, die jeden Aufruf an das Modell-Plugin des jeweiligen Typs weiterreicht. </summary>
    public interface IPluginModelFacade : IPluginModelFacadeBase
    {
    }
}
