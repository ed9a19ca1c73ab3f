namespace LanvaVan.Documents.Lib
{
    /// <summary> Der Standard-Adapter: die Belege in der Datenbank von LanvaVan. </summary>
    public interface IPluginAdapterLanvaVan : IPluginAdapter
    {
    }
}
