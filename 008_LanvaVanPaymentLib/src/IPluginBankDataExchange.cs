using System.Collections.Generic;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Der Austausch mit der Bank auf einem Weg: Zahlungsanweisungen vorbereiten und übermitteln, Bankbewegungen abholen.
    /// </summary>
    public interface IPluginBankDataExchange : IPluginBankDataExchangeMethod
    {
        /// <summary>
        /// Bereitet die Übermittlung der Zahlungsanweisungen vor; das Ergebnis nennt die vorbereiteten.
        /// </summary>
        ExportResult PrepareExport(IEnumerable<Instruction> instructions);

        /// <summary>
        /// Übermittelt die vorbereiteten Zahlungsanweisungen.
        /// </summary>
        ExportResult ExecutePreparedExport();

        void CancelPreparedExport();

        bool HasPreparedExport();

        /// <summary>
        /// Die Bankbewegungen des Bankkontos, wie die Bank sie liefert, mit fortlaufendem Saldo.
        /// </summary>
        IEnumerable<BankMovement> GetMovements(BankingAccount account);
    }
}
