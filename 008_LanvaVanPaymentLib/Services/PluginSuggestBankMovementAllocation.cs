using System.Collections.Generic;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Schlägt zu jeder Bankbewegung die Zuordnung mit der besten Bewertung vor: eine übermittelte, noch
    /// nicht ausgeführte Zahlungsanweisung ihres Bankkontos (<see cref="InstructionEvidence"/>), einen offenen
    /// Posten mit Saldo oder ein Hauptkonto mit offenen Posten des Mandanten (<see cref="AccountEvidence"/>).
    /// Unter der Mindestbewertung bleibt die Bankbewegung ohne Vorschlag.
    /// </summary>
    public class PluginSuggestBankMovementAllocation : Plugin, IPluginSuggestBankMovementAllocation
    {
        /// <summary> Darunter passt nichts außer den kleinen Zuschlägen, die jedes Konto erhält. </summary>
        private const decimal _MIN_RATING = .1m;

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        public IEnumerable<Instruction> GetInstructionsAllocatedToBankMovement(IMandatoryClient mandatoryClient, BankMovement[] movements)
        {
            var instructions = GetOpenInstructions(mandatoryClient);
            return movements.Select(m => GetBestInstruction(m, instructions)).Where(e => e != null && e.Rating >= _MIN_RATING).Select(e => e.Instruction).Distinct().ToList();
        }

        public IEnumerable<BankMovementAllocation> Suggest(IMandatoryClient mandatoryClient, IEnumerable<SimpleBalance> openItemBalances, BankMovement[] movements)
        {
            var instructions = GetOpenInstructions(mandatoryClient);
            var balances = openItemBalances.ToList();
            var mainAccounts = mandatoryClient.GetAvailableMainTypes().SelectMany(t => t.GetAvailableAccounts()).OfType<IMainAccount>().Where(a => a.UseOpenItems && !a.IsLocked).ToList();
            var allocations = new List<BankMovementAllocation>();

            foreach (var movement in movements)
            {
                var instruction = GetBestInstruction(movement, instructions);
                // Ein offener Posten wird mit seinem Saldo bewertet, ein Hauptkonto allein ohne offenen Posten.
                var account = balances.Select(b => new AccountEvidence(movement, ((IOpenItemAccount)b.Account).MainAccount, null) { Balance = b })
                                      .Concat(mainAccounts.Select(a => new AccountEvidence(movement, a, null)))
                                      .OrderByDescending(e => e.Rating)
                                      .FirstOrDefault();

                if (instruction != null && instruction.Rating >= _MIN_RATING && instruction.Rating >= (account?.Rating ?? 0m))
                {
                    allocations.Add(new BankMovementAllocation(movement, instruction.Instruction, instruction.Rating));
                }
                else if (account != null && account.Rating >= _MIN_RATING)
                {
                    allocations.Add(account.OpenItem != null
                                        ? new BankMovementAllocation(movement, account.OpenItem, account.Rating)
                                        : new BankMovementAllocation(movement, account.MainAccount, account.Rating));
                }
            }

            return allocations;
        }

        private static InstructionEvidence GetBestInstruction(BankMovement movement, IEnumerable<Instruction> instructions)
        {
            return instructions.Where(i => i.Source == movement.Account).Select(i => new InstructionEvidence(movement, i)).OrderByDescending(e => e.Rating).FirstOrDefault();
        }

        /// <summary> Die übermittelten, noch keiner Bankbewegung zugeordneten Zahlungsanweisungen des Mandanten. </summary>
        private List<Instruction> GetOpenInstructions(IMandatoryClient mandatoryClient)
        {
            return PluginModelFacade.GetAvailable<Instruction>().Where(i => i.IsOpen && i.Source.MandatoryClient == mandatoryClient).ToList();
        }
    }
}
