using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Der Zahlungsverkehr mit den Banken: Zahlungsanweisungen ausführen und Bankbewegungen abholen.
    /// </summary>
    public interface IPluginBankingFacade : IPlugin
    {
        /// <summary>
        /// Übermittelt die Zahlungsanweisungen über den Weg ihres Bankkontos und speichert und bucht die übermittelten.
        /// </summary>
        ExportResult Export(List<Instruction> instructions);

        /// <summary>
        /// Holt die neuen Bankbewegungen des Bankkontos ab und speichert sie.
        /// </summary>
        IEnumerable<BankMovement> UpdateMovements(BankingAccount bankingAccount);
    }
}
