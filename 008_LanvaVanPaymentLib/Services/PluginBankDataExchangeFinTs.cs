/*
 * Sends prepared SEPA transfers and direct debits one by one over FinTS and fetches bank movements
 * from the bank's FinTS server. PrepareExport checks each instruction for a FinTS banking account
 * and SEPA usability and keeps the accepted ones in _prepared. ExecutePreparedExport builds and
 * sends one order per instruction, saves the returned dialog text as a transfer protocol and
 * judges success from it with IsExecuted. GetMovements also saves the protocol it receives and
 * shows a warning instead of returning movements when the fetch fails or the bank reports no
 * success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.Payment.Lib.Properties;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using Subsembly.FinTS;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Der Austausch mit der Bank über FinTS (<see cref="BankingAccountFinTs"/>): die Bankbewegungen holt
    /// <see cref="UtilSubsembly"/> vom FinTS-Server der Bank, vorbereitete SEPA-Überweisungen und -Lastschriften
    /// werden einzeln gesendet. Jeder Dialog mit der Bank wird als Übertragungsprotokoll gespeichert.
    /// </summary>
    public class PluginBankDataExchangeFinTs : Plugin, IPluginBankDataExchange
    {
        /// <summary> Der Geschäftsvorfall der SEPA-Basis-Lastschrift. </summary>
        private const string _SEGMENT_DIRECT_DEBIT = "HKDSE";

        /// <summary>
        /// Instructions accepted by PrepareExport and waiting for ExecutePreparedExport; each
        /// prepare, execute and cancel clears it.
        /// </summary>
        private readonly List<Instruction> _prepared = new List<Instruction>();

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        public BankingType BankingType => BankingType.FinTs;

        public ExportResult PrepareExport(IEnumerable<Instruction> instructions)
        {
            // Eine neue Vorbereitung ersetzt eine nicht ausgeführte, etwa nach einem Konflikt.
            _prepared.Clear();
            var result = new ExportResult();
            foreach (var instruction in instructions)
            {
                // The as-cast yields null both when no banking account matches and when the
                // account exchanges data another way, for example by file.
                var account = GetBankingAccount(instruction) as BankingAccountFinTs;
                if (account == null)
                {
                    result.AddFailure(instruction, $"Für das Konto {instruction.Source.Number} gibt es keine FinTS-Bankverbindung.");
                }
                else if (!(instruction.IsCorrespondentDebit
                               ? UtilSubsembly.UseSepa(instruction, GetSetting(instruction))
                               : UtilSubsembly.UseSepa(new FinSepaSingRemittBuilder(((BankingContactFinTs)account.Contact).FinContact), instruction, GetSetting(instruction))))
                {
                    // The SEPA check above differs by kind: direct debits are checked with the
                    // client's settings alone, transfers also with a builder made from the
                    // contact's FinContact.
                    result.AddFailure(instruction, "Die Zahlungsanweisung lässt sich nicht als SEPA-Auftrag senden (IBAN, BIC, Gläubiger-ID oder Geschäftsvorfall der Bank fehlt).");
                }
                else
                {
                    _prepared.Add(instruction);
                    // No execution date yet; it is set only after the order has been sent.
                    result.Add(new ExportInfo(instruction) { State = ExportState.Prepared });
                }
            }
            return result;
        }

        public ExportResult ExecutePreparedExport()
        {
            var result = new ExportResult();
            var prepared = _prepared.ToList();
            _prepared.Clear();
            foreach (var instruction in prepared)
            {
                // PrepareExport accepted only instructions with a FinTS banking account, so these
                // casts rely on that still holding.
                var account = (BankingAccountFinTs)GetBankingAccount(instruction);
                var contact = (BankingContactFinTs)account.Contact;
                var order = instruction.IsCorrespondentDebit
                                ? UtilSubsembly.CreateSepaDebitOrder(new FinSepaOrderBuilder(contact.FinContact, _SEGMENT_DIRECT_DEBIT), account, instruction, GetSetting(instruction).CreditorId)
                                : UtilSubsembly.CreateSepaRemittOrder(new FinSepaSingRemittBuilder(contact.FinContact), account, instruction);
                // Each order is sent in its own call and the returned dialog becomes text; the
                // protocol is saved whether or not the bank executed the order.
                var trace = UtilSubsembly.GetTransferInformation(FinScriptSendOrder.Execute(null, contact.FinContact, order));
                PluginModelFacade.Save(new TransferProtocol(trace, account, contact));

                if (IsExecuted(trace))
                {
                    // Ausgeführt wird am gewünschten Tag, frühestens heute, eine Lastschrift frühestens am nächsten Arbeitstag.
                    var executionDate = instruction.IsCorrespondentDebit ? UtilSubsembly.GetRequestedCollectionDate(instruction) : instruction.Date.Minimal(DateTime.Today);
                    // Instructions of one banking account share the group "FinTS " plus its IBAN.
                    result.Add(new ExportInfo(instruction, executionDate) { State = ExportState.Success, Group = "FinTS " + account.Iban });
                }
                else
                {
                    // The whole dialog text becomes the failure message.
                    result.AddFailure(instruction, trace);
                }
            }
            return result;
        }

        public void CancelPreparedExport()
        {
            _prepared.Clear();
        }

        public bool HasPreparedExport()
        {
            return _prepared.Any();
        }

        /// <summary> Die Bankbewegungen des Abrufzeitraums der Bank; ein Fehler wird gemeldet und liefert keine. </summary>
        public IEnumerable<BankMovement> GetMovements(BankingAccount account)
        {
            var result = UtilSubsembly.GetBankMovements((BankingAccountFinTs)account);
            if (result.TransferProtocol != null)
            {
                // The protocol is saved before any check, so a failed fetch is recorded too.
                PluginModelFacade.Save(result.TransferProtocol);
            }

            // A failed call reports its error text, and a successful call whose protocol has no
            // HIRMS 00 line reports the protocol text; otherwise there is no error.
            var error = !result.Successful ? result.MessageTextError
                      : result.TransferProtocol != null && !IsExecuted(result.TransferProtocol.TransferInformation) ? result.TransferProtocol.TransferInformation
                      : null;
            if (error != null)
            {
                MessageBoxEx.Show(error, Resources.CaptionGetBankMovements, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return new BankMovement[0];
            }
            return result.BankMovements;
        }

        /// <summary> Ob die Bank den Auftrag laut Protokoll ausgeführt hat (Rückmeldung 00xx). </summary>
        private static bool IsExecuted(string trace)
        {
            // Splits the dialog into non-empty lines and looks for one beginning with "HIRMS 00".
            // A line that starts that way counts whatever code follows; other HIRMS codes, or the
            // text appearing mid-line, do not.
            return trace.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Any(line => line.StartsWith("HIRMS 00"));
        }

        private BankingAccount GetBankingAccount(Instruction instruction)
        {
            // The same lookup as for DTA: the last banking account whose account is the
            // instruction's source.
            return PluginModelFacade.GetAvailable<BankingAccount>().LastOrDefault(a => a.Account == instruction.Source);
        }

        private PaymentSetting GetSetting(Instruction instruction)
        {
            // ExecutePreparedExport reads CreditorId from this result for direct debits.
            return PluginModelFacade.GetAvailable<PaymentSetting>().Where(s => s.MandatoryClient == instruction.Source.MandatoryClient).Recent();
        }
    }
}
