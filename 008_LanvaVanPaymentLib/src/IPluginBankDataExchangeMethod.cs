using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Ein Plugin für einen Weg des Austauschs mit der Bank.
    /// </summary>
    public interface IPluginBankDataExchangeMethod : IPlugin
    {
        BankingType BankingType { get; }
    }
}
