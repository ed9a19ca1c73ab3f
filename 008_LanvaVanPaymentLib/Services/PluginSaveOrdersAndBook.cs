using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Speichert zu den übermittelten Zahlungsanweisungen ihre Übermittlung (<see cref="InstructionOrder"/>) und
    /// bucht sie: je Zahlungsanweisung ein Buchungskreis von ihrem offenen Posten gegen einen neuen offenen
    /// Posten des Zahlungskontos aus den Einstellungen des Mandanten, den später die Bankbewegung ausgleicht.
    /// Ohne Zahlungskonto mit offenen Posten wird nur die Übermittlung gespeichert; gebucht wird dann erst die Bankbewegung.
    /// </summary>
    public class PluginSaveOrdersAndBook : Plugin, IPluginSaveOrdersAndBook
    {
        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        [Requirement]
        public IPluginTransactionDataFacade PluginTransactionDataFacade { get; set; }

        /// <summary> Prüft vor der Übermittlung, dass sich die Zahlungsanweisungen danach buchen lassen. </summary>
        /// <exception cref="InvalidOperationException"> Ein Buchungskreis wäre nicht gültig. </exception>
        public void Prepare(List<Instruction> instructions)
        {
            var circles = instructions.Select(CreateCircle).Where(c => c != null).ToList();
            var result = new AccountingCircleBookingValidator(true, PluginAuth.Access("accounting/book_locked")).Validate(circles);
            if (result.IsAnyError)
            {
                throw new InvalidOperationException(AccountingCircleBookingValidatorMessageBuilder.NotAllowToBookToString(result, "Die Zahlungsanweisungen lassen sich nicht buchen:"));
            }
        }

        public void BookAndSaveOrders(List<ExportInfo> succeeded)
        {
            if (succeeded.None())
            {
                return;
            }

            using (var scope = new TransactionScope())
            {
                PluginModelFacade.Save(succeeded.Select(info => new InstructionOrder(info.Instruction, DateTime.Now, info.ExecutionDate, info.Group ?? string.Empty)).ToArray());

                var circles = succeeded.Select(info => info.Instruction).ToDictionary(i => i, CreateCircle).Where(p => p.Value != null).ToList();
                if (circles.Any())
                {
                    PluginTransactionDataFacade.Book(circles.Select(p => p.Value).ToList());
                    // Gegenkonto der Verbuchung ist der neue offene Posten des Zahlungskontos.
                    PluginModelFacade.Save(circles.Select(p => new InstructionBooking(p.Key, p.Value.GetOpenItems().First(o => o != p.Key.OpenItem && o.MainAccount == GetPayment(p.Key)), p.Value.Id)).ToArray());
                }
                scope.Complete();
            }
        }

        /// <summary> Der Buchungskreis der Zahlungsanweisung, null ohne Zahlungskonto mit offenen Posten. </summary>
        private AccountingCircle CreateCircle(Instruction instruction)
        {
            var payment = GetPayment(instruction);
            if (payment == null)
            {
                return null;
            }
            var builder = new InstructionAccountingCircleBuilder(PluginModelFacade.Default<IAccountingUnit>(), PluginModelFacade.Default<IDocumentType>(), PluginModelFacade.GetAvailable<PaymentSetting>())
            {
                PayingAccount = payment
            };
            return builder.CreateAccountingCircle(instruction);
        }

        private IMainAccount GetPayment(Instruction instruction)
        {
            var payment = PluginModelFacade.GetAvailable<PaymentSetting>().Where(s => s.MandatoryClient == instruction.Source.MandatoryClient).Recent()?.Payment;
            return payment != null && payment.UseOpenItems ? payment : null;
        }
    }
}
