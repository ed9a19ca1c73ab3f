using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein Plugin, das Spalten für Objekte bestimmter Typen liefert. </summary>
    public interface IPluginColumnSupplier : IPlugin, IColumnSupplier
    {
    }
}
