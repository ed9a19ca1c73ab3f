namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein Objekt, das in Paketen verarbeitet werden kann (siehe <see cref="IPluginPackageExecution"/>). </summary>
    public interface IPackageExecutionObject
    {
    }
}
