/*
 * Writes SEPA payment files and reads bank statement files for banking accounts that exchange data
 * by file. PrepareExport groups instructions by banking account and by transfer versus direct
 * debit, builds one SEPA document per group and keeps it in _prepared. ExecutePreparedExport asks
 * for a save path per document, writes it and stores a transfer protocol with a SHA-256 hash;
 * CancelPreparedExport or a new PrepareExport discards what is kept. GetMovements asks for a
 * statement file and parses it as MT940 or camt.053. All file dialogs go through the replaceable
 * ShowFileDialog delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using Subsembly.Sepa;
using Subsembly.Swift;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Der Austausch mit der Bank über Dateien (<see cref="BankingAccountDta"/>): vorbereitete Überweisungen und
    /// Lastschriften werden je Bankkonto als pain.001- bzw. pain.008-Datei geschrieben, die der Benutzer bei
    /// seiner Bank einreicht, mit einem Übertragungsprotokoll (Datei und Prüfsumme). Die Bankbewegungen kommen
    /// aus einem Kontoauszug (camt.053 oder MT940), den der Benutzer wählt.
    /// </summary>
    public class PluginBankDataExchangeDta : Plugin, IPluginBankDataExchange
    {
        private const string _CAPTION = "Zahlungsverkehr mit Dateien";

        /// <summary>
        /// Files built by PrepareExport and waiting for ExecutePreparedExport; the only state kept
        /// between the two calls.
        /// </summary>
        private readonly List<PreparedFile> _prepared = new List<PreparedFile>();

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        /// <summary> Zeigt einen Dateidialog und gibt die gewählte Datei zurück, null bei Abbruch (austauschbar, etwa in den Tests). </summary>
        public Func<FileDialog, string> ShowFileDialog { get; set; } = dialog => dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;

        public BankingType BankingType => BankingType.Dta;

        /// <summary> Je Bankkonto eine Datei mit den Überweisungen und eine mit den Lastschriften (Formate nach DFÜ-Abkommen Anlage 3, Version 3.0). </summary>
        public ExportResult PrepareExport(IEnumerable<Instruction> instructions)
        {
            // Eine neue Vorbereitung ersetzt eine nicht ausgeführte, etwa nach einem Konflikt.
            _prepared.Clear();
            var result = new ExportResult();
            // The anonymous key compares account and debit flag by value, so two transfers and one
            // direct debit on the same account give two groups and two files.
            foreach (var group in instructions.GroupBy(i => new { Account = (BankingAccountDta)GetBankingAccount(i), Debit = i.IsCorrespondentDebit }))
            {
                var file = new PreparedFile { Account = group.Key.Account, Instructions = group.ToArray() };
                try
                {
                    var source = UtilSubsembly.CreateFinAccount(file.Account);
                    if (group.Key.Debit)
                    {
                        // Every instruction in a group has the same source account, because its
                        // banking account was found by that account, so the first one's client
                        // settings stand for the group. Without settings the ?. yields null and
                        // the check below fails.
                        var creditorId = GetSetting(group.First())?.CreditorId;
                        Condition.ArgumentIs(creditorId, id => !string.IsNullOrWhiteSpace(id), nameof(creditorId), "Für Lastschriften fehlt die Gläubiger-ID in den Einstellungen.");
                        file.Document = UtilSubsembly.CreateSepaDocumentDirDebit(source, SepaWellKnownMessageInfos.pain008xxx02, creditorId, true, file.Instructions);
                        file.Name = "pain.008";
                        file.ExecutionDate = UtilSubsembly.GetRequestedCollectionDate(file.Instructions);
                    }
                    else
                    {
                        file.Document = UtilSubsembly.CreateSepaDocumentRemitt(SepaWellKnownMessageInfos.pain001xxx03, source, true, file.Instructions);
                        file.Name = "pain.001";
                        // Transfers run from the earliest instruction date but not before today:
                        // dates of yesterday and in five days give today.
                        file.ExecutionDate = file.Instructions.Min(i => i.Date).Minimal(DateTime.Today);
                    }
                }
                catch (ArgumentException exception)
                {
                    // An ArgumentException while building marks every instruction of the group as
                    // failed with its message, and the file is not kept; other groups go on.
                    result.AddFailure(file.Instructions, exception.Message);
                    continue;
                }
                _prepared.Add(file);
                file.Instructions.ToList().ForEach(i => result.Add(new ExportInfo(i, file.ExecutionDate) { State = ExportState.Prepared }));
            }
            return result;
        }

        /// <summary> Schreibt jede vorbereitete Datei dorthin, wo der Benutzer sie speichert; ohne Ort wird sie übersprungen. </summary>
        public ExportResult ExecutePreparedExport()
        {
            var result = new ExportResult();
            // The list is copied and emptied before anything is written, so this call uses up the
            // prepared files and HasPreparedExport turns false even for skipped ones.
            var prepared = _prepared.ToList();
            _prepared.Clear();
            foreach (var file in prepared)
            {
                var path = ShowFileDialog(new SaveFileDialog
                {
                    Title = $"{file.Name} für {file.Account.Iban} speichern",
                    FileName = $"{file.Name}-{file.Account.Number}-{DateTime.Now:yyyyMMdd-HHmmss}.xml",
                    Filter = "SEPA-Dateien (*.xml)|*.xml",
                    DefaultExt = "xml"
                });
                // A cancelled dialog skips the file without writing it or saving a protocol.
                if (path == null)
                {
                    result.AddSkipped(file.Instructions, "Die Datei wurde nicht gespeichert.");
                    continue;
                }

                // The document is rendered to memory first, so the same bytes are written to disk
                // and hashed.
                byte[] content;
                using (var stream = new MemoryStream())
                {
                    file.Document.Save(stream);
                    content = stream.ToArray();
                }
                File.WriteAllBytes(path, content);
                string hash;
                using (var sha = SHA256.Create())
                {
                    // The protocol keeps the Base64 form of the SHA-256 of the written bytes, 44
                    // characters.
                    hash = Convert.ToBase64String(sha.ComputeHash(content));
                }
                // Count and sum of PayingAmount, the sum with two decimals in the current culture.
                var information = $"{file.Name} mit {file.Instructions.Length} Zahlungsanweisungen über {file.Instructions.Sum(i => i.PayingAmount):N2} geschrieben";
                PluginModelFacade.Save(new TransferProtocol(information, path, hash, file.Account));

                // All instructions of one file share its file name, without folder, as their
                // group.
                file.Instructions.ToList().ForEach(i => result.Add(new ExportInfo(i, file.ExecutionDate) { State = ExportState.Success, Group = Path.GetFileName(path) }));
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

        /// <summary> Die Bankbewegungen eines Kontoauszugs, den der Benutzer wählt; ohne Auszug oder bei einem falschen keine. </summary>
        public IEnumerable<BankMovement> GetMovements(BankingAccount account)
        {
            var path = ShowFileDialog(new OpenFileDialog
            {
                Title = $"Kontoauszug für {account.Iban} öffnen",
                Filter = "Kontoauszüge (camt.053, MT940)|*.xml;*.sta;*.mt940;*.txt|Alle Dateien|*.*"
            });
            if (path == null)
            {
                return new BankMovement[0];
            }

            switch (FormatBankAccountStatement.Unknown.TryDetectImportFormat(path))
            {
                case FormatBankAccountStatement.Mt940:
                    // An MT940 file may hold several statements; their movements are joined, each
                    // built with its own statement's closing balance.
                    return SwiftStatement.ParseMT940(File.ReadAllText(path)).SelectMany(s => UtilSubsembly.CreateBankMovements(account, s.ClosingBalance, s)).ToList();
                case FormatBankAccountStatement.Camt053:
                    List<ProcessSepaCamtStatementResult> results;
                    using (var stream = File.OpenRead(path))
                    {
                        // The message is cast to a camt account report, and ToList processes every
                        // statement while the stream is still open.
                        results = ((SepaBankToCustomerAccountReport)SepaDocument.Load(stream).Message).Statements.Select(s => UtilSubsembly.ProcessSepaCamtStatement(s, account)).ToList();
                    }
                    // One statement belonging to another account rejects the whole file, including
                    // statements that matched.
                    var mismatch = results.FirstOrDefault(r => r.BankAccountMissmatchError);
                    if (mismatch != null)
                    {
                        MessageBoxEx.Show($"Der Kontoauszug gehört zum Konto {mismatch.AccountInformation}, nicht zu {account.Iban}.", _CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return new BankMovement[0];
                    }
                    return results.SelectMany(r => r.BankMovements).ToList();
                default:
                    MessageBoxEx.Show($"Die Datei {path} ist weder ein Kontoauszug im Format camt.053 noch MT940.", _CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return new BankMovement[0];
            }
        }

        private BankingAccount GetBankingAccount(Instruction instruction)
        {
            // If several banking accounts belong to the same account, the last one is used; if
            // none does, the result is null.
            return PluginModelFacade.GetAvailable<BankingAccount>().LastOrDefault(a => a.Account == instruction.Source);
        }

        private PaymentSetting GetSetting(Instruction instruction)
        {
            return PluginModelFacade.GetAvailable<PaymentSetting>().Where(s => s.MandatoryClient == instruction.Source.MandatoryClient).Recent();
        }

        /// <summary> Eine vorbereitete pain-Datei mit ihren Zahlungsanweisungen. </summary>
        private sealed class PreparedFile
        {
            public BankingAccountDta Account;
            public SepaDocument Document;
            public DateTime ExecutionDate;
            public Instruction[] Instructions;
            public string Name;
        }
    }
}
