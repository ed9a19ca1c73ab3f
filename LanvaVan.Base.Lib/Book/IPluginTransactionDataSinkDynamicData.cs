using LanvaVan.Base.Lib;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Book.Lib
{
    /// <summary> Die dynamischen Daten: Entwürfe von Buchungskreisen. </summary>
    public interface IPluginTransactionDataSinkDynamicData : IPlugin
    {
        void Delete(params AccountingCircle[] circles);
    }
}
