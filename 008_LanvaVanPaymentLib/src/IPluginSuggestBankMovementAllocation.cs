using System.Collections.Generic;
using LanvaVan.Base.Lib;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Schlägt für Bankbewegungen Zuordnungen zu Zahlungsanweisungen, offenen Posten oder Hauptkonten vor.
    /// </summary>
    public interface IPluginSuggestBankMovementAllocation : IPlugin
    {
        /// <summary>
        /// Die Zahlungsanweisungen des Mandanten, die den Bankbewegungen bereits zugeordnet sind.
        /// </summary>
        IEnumerable<Instruction> GetInstructionsAllocatedToBankMovement(IMandatoryClient mandatoryClient, BankMovement[] movements);

        /// <summary>
        /// Die bewerteten Zuordnungen der Bankbewegungen zu Zahlungsanweisungen und den Salden offener Posten.
        /// </summary>
        IEnumerable<BankMovementAllocation> Suggest(IMandatoryClient mandatoryClient, IEnumerable<SimpleBalance> openItemBalances, BankMovement[] movements);
    }
}
