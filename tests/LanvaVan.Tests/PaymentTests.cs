/*
 * Tests the payment library directly, without windows. The tests cover reading MT940 and camt.053
 * statements into BankMovements and fetching them from a StandInBank through FinTS. They also
 * build SEPA pain.001 and pain.008 documents, rate movements against instructions and open items,
 * build accounting circles, check the IBAN, BIC and charset rules and the balance continuity, and
 * check that stored payment objects come back linked. The class reuses PaymentJobTestBase for the
 * admin login, data paths, instruction lookup and StartBank.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Bank.Stub;
using LanvaVan.Base.BookLib;
using LanvaVan.Base.Lib;
using LanvaVan.Connectors.Lib;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.Payment.Lib;
using Subsembly.FinTS;
using Subsembly.Sepa;
using Subsembly.Swift;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> The payment library (part 008) on tests/data/payment.sql, the statement files in tests/data and the stand-in bank. </summary>
    public class PaymentTests : PaymentJobTestBase, IClassFixture<DatabaseFixture>
    {
        public PaymentTests(DatabaseFixture db) : base(db)
        {
        }

        /// <summary>
        /// A DTA banking account for Bank, built from one semicolon-separated description that
        /// carries the given IBAN, so statements can be read for any IBAN.
        /// </summary>
        private BankingAccountDta DtaAccount(string iban) => new BankingAccountDta(Bank, false, false, $"Girokonto;Musterverein e.V.;37040044;0532013000;Commerzbank;{iban};COBADEFFXXX");

        /// <summary> Job 1: a statement file, read in the format detected, becomes the movements of the banking account. </summary>
        private static BankMovement[] Import(string file, BankingAccount account)
        {
            // MT940 is parsed with SwiftStatement, and each statement becomes movements using its
            // closing balance. Any other file is loaded as a SEPA document, and the cast fails
            // unless it is a bank-to-customer report.
            if (FormatBankAccountStatement.Unknown.TryDetectImportFormat(Data(file)) == FormatBankAccountStatement.Mt940)
            {
                return SwiftStatement.ParseMT940(File.ReadAllText(Data(file))).SelectMany(s => UtilSubsembly.CreateBankMovements(account, s.ClosingBalance, s)).ToArray();
            }
            using (var stream = File.OpenRead(Data(file)))
            {
                // Returns the movements without looking at the mismatch flag; a mismatching
                // statement gives none.
                return UtilSubsembly.ProcessSepaCamtStatement(((SepaBankToCustomerAccountReport)SepaDocument.Load(stream).Message).Statement, account).BankMovements;
            }
        }

        private static string[] Values(XDocument document, string name) => document.Descendants().Where(e => e.Name.LocalName == name).Select(e => e.Value).ToArray();

        private static XDocument Xml(SepaDocument document)
        {
            var stream = new MemoryStream();
            document.Save(stream);
            // Rewinds after saving; otherwise XDocument would start reading at the end of the
            // stream.
            stream.Position = 0;
            return XDocument.Load(stream);
        }

        [Theory]
        [InlineData("statement.mt940", FormatBankAccountStatement.Mt940)]
        [InlineData("statement.camt053.xml", FormatBankAccountStatement.Camt053)]
        public void StatementFileBecomesMovementsWithAContinuousBalance(string file, FormatBankAccountStatement format)
        {
            Assert.Equal(format, FormatBankAccountStatement.Unknown.TryDetectImportFormat(Data(file)));

            var movements = Import(file, DtaAccount(IBAN));

            // Both formats hold the same three movements, and the balance runs 2500 + 60 − 45.5 −
            // 238 = 2276.5.
            Assert.Equal(new[] { 60m, -45.5m, -238m }, movements.Select(m => m.Amount));
            Assert.Equal(2500m, movements[0].PreBalance);
            Assert.Equal(2276.5m, movements[2].Balance);
            Assert.True(movements.IsBalanceContinuing());
            // The second movement is the direct debit, which carries correspondent, end-to-end id,
            // mandate and creditor id.
            var debit = movements[1];
            Assert.Equal((new DateTime(2026, 2, 10), "SEPA-LASTSCHRIFT", "Buerobedarf GmbH", "DE02500105170137075030", "INGDDEFFXXX"),
                         (debit.EntryDate, debit.TransactionType, debit.CorrespondentName, debit.CorrespondentBankAccountNumber, debit.CorrespondentSortCode));
            Assert.Equal(("BB-7-2026", "BB-MANDAT-01", "DE98ZZZ09999999999"), (debit.EndToEndId, debit.Mandate, debit.Creditor));
            Assert.Equal("Rechnung BB-7 Bueromaterial Februar", debit.PurposeLines.Concat());
        }

        [Fact]
        public void CamtStatementOfAnotherAccountIsRefusedWithTheMismatch()
        {
            using (var stream = File.OpenRead(Data("statement.camt053.xml")))
            {
                var statement = ((SepaBankToCustomerAccountReport)SepaDocument.Load(stream).Message).Statement;
                // The statement is for IBAN, while this account has the STADTWERKE IBAN.
                var result = UtilSubsembly.ProcessSepaCamtStatement(statement, new BankingAccountDta(Bank, false, false, "Giro;X;12030000;202051;DKB;" + STADTWERKE + ";BYLADEM1001"));

                Assert.True(result.BankAccountMissmatchError);
                // AccountInformation holds the statement's IBAN, which shows what did not match.
                Assert.Equal(IBAN, result.AccountInformation);
                Assert.Empty(result.BankMovements);
            }
        }

        [Theory]
        [InlineData("HKKAZ")]
        [InlineData("HKCAZ")]
        public void StatementFetchedFromTheStandInBankEqualsItsMovements(string segment)
        {
            var today = DateTime.Today;
            // The bank holds three movements: 200, 20 and 3 days old.
            var held = new BankAccount { Iban = IBAN, Bic = "COBADEFFXXX", BankCode = "37040044", Number = "0532013000", Owner = "Musterverein e.V.", OpeningBalance = 1000m };
            held.Movements.Add(new BankAccountMovement { EntryDate = today.AddDays(-200), ValueDate = today.AddDays(-200), Amount = 500m, Name = "Meier, Hans", Purpose = "Spende" });
            held.Movements.Add(new BankAccountMovement { EntryDate = today.AddDays(-20), ValueDate = today.AddDays(-19), Amount = -120m, Name = "Stadtwerke", Iban = STADTWERKE,
                                                         Bic = "BYLADEM1001", EndToEndId = "STW-4711", Mandate = "M-1", Creditor = "DE98ZZZ09999999999", Purpose = "RE-2026-001 Strom Januar" });
            held.Movements.Add(new BankAccountMovement { EntryDate = today.AddDays(-3), ValueDate = today.AddDays(-3), Amount = 60.5m, Name = "Meier, Hans", Iban = "DE12500105170648489890",
                                                         Bic = "INGDDEFFXXX", Purpose = "Mitgliedsbeitrag MB-2026-01 Meier, dazu die Umlage fuer den Sommer 2026" });
            var bank = StartBank(held, out var folder);
            try
            {
                // The stored contact, offering only one of the two statement orders.
                var contact = new BankingContactFinTs(_db.Client);
                // The offered statement orders "HKKAZ HKCAZ" in the stored contact are cut down to
                // one, so the fetch must use that one.
                contact.Add(new BankingContactFinTsData(contact, _facade.GetAvailable<BankingContactFinTs>().Single().FinContact.SaveXml().Replace("HKKAZ HKCAZ", segment)));
                var account = new BankingAccountFinTs(Bank, false, false, contact, "0532013000;GIRO;EUR");

                var result = UtilSubsembly.GetBankMovements(account);

                Assert.True(result.Successful, result.MessageTextError);
                // The protocol records which segment was sent.
                Assert.Contains(segment + " gesendet", result.TransferProtocol.TransferInformation);
                // The oldest movement is not returned. The rest are compared with spaces removed,
                // so it doesn't matter where the purpose is split into lines.
                Assert.Equal(held.Movements.Skip(1).Select(m => (m.EntryDate, m.ValueDate, m.Amount, m.Name, m.Iban, m.Bic, m.Purpose.Replace(" ", string.Empty))),
                             result.BankMovements.Select(m => (m.EntryDate, m.ValueDate, m.Amount, m.CorrespondentName, m.CorrespondentBankAccountNumber, m.CorrespondentSortCode,
                                                               m.PurposeLines.Concat().Replace(" ", string.Empty))));
                Assert.Equal(("STW-4711", "M-1", "DE98ZZZ09999999999"), (result.BankMovements[0].EndToEndId, result.BankMovements[0].Mandate, result.BankMovements[0].Creditor));
                // The fetched balances continue from the opening balance and the skipped movement:
                // 1000 + 500 − 120 = 1380, then 1380 + 60.5 = 1440.5.
                Assert.Equal(new[] { 1380m, 1440.5m }, result.BankMovements.Select(m => m.Balance));

                // A transfer sent to the bank is booked there and comes with the next statement.
                var transfer = new Instruction((IOpenItemAccount)_db.Account("RE-2026-001"), null, today, -238m, -238m, new BankContact { Iban = STADTWERKE, Bic = "BYLADEM1001", Owner = "Stadtwerke" }, Bank, "C0FFEE42");
                var order = UtilSubsembly.CreateSepaRemittOrder(new FinSepaSingRemittBuilder(contact.FinContact), account, transfer);
                // The trace of sending the order must contain 0020.
                Assert.Contains("0020", FinScriptSendOrder.Execute(null, contact.FinContact, order).Trace);
                // The next fetch ends with the sent transfer: 1440.5 − 238 = 1202.5.
                Assert.Equal(("C0FFEE42", -238m, 1202.5m), UtilSubsembly.GetBankMovements(account).BankMovements.Select(m => (m.EndToEndId, m.Amount, m.Balance)).Last());
            }
            finally
            {
                bank.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SepaTransferAndDirectDebitFollowThePaymentRules()
        {
            var today = DateTime.Today;
            var source = UtilSubsembly.CreateFinAccount("Musterverein e.V.", "37040044", "0532013000", "COBADEFFXXX", IBAN);
            // The cache creates the open item on account 70001 that the wage instruction pays.
            var salary = new DynamicOpenItemCache().GetOrCreateOpenItem((IMainAccount)_db.Account("70001"), "GH-03", "Gehalt März", string.Empty, string.Empty, today, _db.Get<IPluginAuth>().Current, false);
            var stadtwerke = new BankContact { Iban = STADTWERKE, Bic = "BYLADEM1001", Owner = "Stadtwerke Süd" };
            // Dated five days back, with a purpose far longer than the 140 characters a transfer
            // can carry.
            var power = new Instruction((IOpenItemAccount)_db.Account("RE-2026-001"), null, today.AddDays(-5), -238m, -238m, stadtwerke, Bank, "9F8E7D6C")
            {
                Purpose = string.Concat(Enumerable.Repeat("Grüße an die Stadtwerke ", 8))
            };
            var wage = new Instruction(salary, null, today.AddDays(3), -1500m, -1500m, stadtwerke, Bank, "5A5A5A5A");

            var transfer = Xml(UtilSubsembly.CreateSepaDocumentRemitt(SepaWellKnownMessageInfos.pain001xxx03, source, false, power, wage));

            Assert.Equal("urn:iso:std:iso:20022:tech:xsd:pain.001.001.03", transfer.Root.Name.NamespaceName);
            // Both transfers share one requested execution date, today, although one is dated in
            // the past and one in the future.
            Assert.Equal(new[] { today.ToString("yyyy-MM-dd") }, Values(transfer, "ReqdExctnDt"));
            // Amounts are written without sign and with two decimals.
            Assert.Equal(new[] { "238.00", "1500.00" }, Values(transfer, "InstdAmt"));
            Assert.Equal(new[] { "9F8E7D6C", "5A5A5A5A" }, Values(transfer, "EndToEndId"));
            // The umlaut in the creditor's name is replaced by its two-letter form.
            Assert.Equal(new[] { "Musterverein e.V.", "Musterverein e.V.", "Stadtwerke Sued", "Stadtwerke Sued" }, Values(transfer, "Nm"));
            var text = Values(transfer, "Ustrd")[0];
            // The purpose is cut to 140 characters and ends with a space and the end-to-end id.
            Assert.Equal(140, text.Length);
            Assert.StartsWith("Gruesse an die Stadtwerke", text);
            Assert.EndsWith(" 9F8E7D6C", text);
            // Only one of the two transactions carries a purpose code.
            Assert.Equal(new[] { "SALA" }, Values(transfer, "Purp"));

            var member = (IOpenItemAccount)_db.Account("MB-2026-01");
            var meier = new BankContact { Iban = "DE12500105170648489890", Bic = "INGDDEFFXXX", Owner = "Meier, Hans" };
            var withMandate = new Instruction(member, (IInternalAccount)_db.Account("100"), today, 60m, 60m, meier, Bank, "B0B0B0B0");
            var withoutMandate = new Instruction(member, null, today.AddDays(10), 60m, 60m, meier, Bank, "B1B1B1B1");

            var debit = Xml(UtilSubsembly.CreateSepaDocumentDirDebit(source, SepaWellKnownMessageInfos.pain008xxx02, "DE98ZZZ09999999999", true, withMandate, withoutMandate));

            // The collection date is moved to the next working day.
            Assert.Equal(new[] { today.AddWorkingDays(1).ToString("yyyy-MM-dd") }, Values(debit, "ReqdColltnDt"));
            Assert.Equal(new[] { "60.00", "60.00" }, Values(debit, "InstdAmt"));
            // The instruction given the internal account "100" uses that number as its mandate id.
            Assert.Equal(new[] { "100", "10001" }, Values(debit, "MndtId"));
            // The instruction without a stored mandate gets today as its signature date.
            Assert.Equal(new[] { "2025-01-01", today.ToString("yyyy-MM-dd") }, Values(debit, "DtOfSgntr"));
            // The creditor id appears in each transaction; the text "SEPA" is stripped from the
            // values before comparing.
            Assert.Equal(new[] { "DE98ZZZ09999999999", "DE98ZZZ09999999999" }, Values(debit, "Othr").Select(o => o.Replace("SEPA", string.Empty)));

            // Wrong IBAN check digits, a short BIC and a debit amount in a transfer are refused.
            var wrongIban = new Instruction(member, null, today, -1m, -1m, new BankContact { Iban = "DE02120300000000202052", Bic = "BYLADEM1001" }, Bank, "E0E0E0E0");
            var wrongBic = new Instruction(member, null, today, -1m, -1m, new BankContact { Iban = STADTWERKE, Bic = "BYLADEM" }, Bank, "E1E1E1E1");
            // A transfer is refused for wrong IBAN check digits, a seven-character BIC, or a
            // positive (collecting) amount.
            foreach (var instruction in new[] { wrongIban, wrongBic, withMandate })
            {
                Assert.Throws<ArgumentException>(() => UtilSubsembly.CreateSepaDocumentRemitt(SepaWellKnownMessageInfos.pain001xxx03, source, false, instruction));
            }
            // A direct debit is refused for a negative, paying instruction.
            Assert.Throws<ArgumentException>(() => UtilSubsembly.CreateSepaDocumentDirDebit(source, SepaWellKnownMessageInfos.pain008xxx02, "DE98ZZZ09999999999", false, power));
        }

        [Fact]
        public void MovementIsRatedAgainstInstructionsAndOpenItems()
        {
            var movement = Import("statement.camt053.xml", DtaAccount(IBAN)).Last();

            // End-to-end id, amount, execution date and bank match the transmitted instruction; the other one only shares the bank.
            Assert.Equal(1m, new InstructionEvidence(movement, Instruction("9F8E7D6C")).Rating);
            // The other instruction shares only the bank and is rated .01.
            Assert.Equal(.01m, new InstructionEvidence(movement, Instruction("A1B2C3D4")).Rating);

            var evidence = new AccountEvidence(movement, (IMainAccount)_db.Account("70001"), new Contact(new[] { new BankContact { Iban = STADTWERKE, Bic = "BYLADEM1001" } }));
            // Without a balance, the evidence is rated .25 + .01 + .09 = .35.
            Assert.Equal(.25m + .01m + .09m, evidence.Rating);

            // Number and name of the open item in the purpose, its balance paid, near its due date.
            evidence.Balance = new SimpleBalance(new[] { _db.Account("RE-2026-001") }, -238m, new DateTime(2026, 1, 20), _facade.Default<IAccountingUnit>());
            // Setting Balance adds the open item terms, raising the rating to .94.
            Assert.Equal(.25m + .20m + .30m + .10m + .09m, evidence.Rating);
        }

        [Fact]
        public void CirclesAreBuiltFromMovementsAndInstructionsAndOnlyNewMovementsAreFound()
        {
            var user = _db.Get<IPluginAuth>().Current;
            var setting = _facade.GetAvailable<PaymentSetting>().Single();
            var validator = new AccountingCircleBookingValidator(true, true);

            // The stored movements come again in the bank's notation (account number instead of IBAN, purpose in lines); only the transfer is new.
            var fresh = _facade.Select<BankMovement>().GetNewBankMovements(Import("statement.mt940", DtaAccount(IBAN)).ToList());
            var transfer = Assert.Single(fresh);
            Assert.Equal("9F8E7D6C", transfer.EndToEndId);

            // CreateCircles returns a dictionary with one circle per allocation; here there is
            // one.
            var circles = new BankMovementAccountingCircleBuilder(_facade.Default<IAccountingUnit>(), _facade.Default<IDocumentType>(), user)
                .CreateCircles(new[] { new BankMovementAllocation(transfer, Instruction("9F8E7D6C"), 1m) }, setting);
            var circle = circles.Values.Single();
            // The circle takes the open item's number as document number and refers to the
            // movement by its Id.
            Assert.Equal(("RE-2026-001", transfer.Id), (circle.DocumentNumber, circle.Source.Reference));
            Assert.Equal(new[] { "1200" }, circle.GetAccountingRowAccounts(AccountingSide.Credit).Select(r => r.Account.Number));
            Assert.False(validator.Validate(circles.Values.ToList()).IsAnyError);

            // A discount (Skonto) books its difference to the setting's difference account (8000).
            var discounted = new Instruction((IOpenItemAccount)_db.Account("RE-2026-001"), null, new DateTime(2026, 2, 18), -238m, -233.24m, Instruction("9F8E7D6C").Target, Bank, "D15C0047")
            {
                UserCreation = user
            };
            var instructionCircle = new InstructionAccountingCircleBuilder(_facade.Default<IAccountingUnit>(), _facade.Default<IDocumentType>(), new List<PaymentSetting> { setting })
                .CreateAccountingCircle(discounted);
            // A payment of 233.24 on 238 leaves 238 − 233.24 = 4.76 for the difference account.
            Assert.Equal(new[] { 233.24m, 4.76m }, instructionCircle.Rows.Select(r => r.Amount));
            Assert.Contains(instructionCircle.GetAccountingRowAccounts(AccountingSide.Credit), r => r.Account.Number == "8000");
            Assert.False(validator.Validate(new List<AccountingCircle> { instructionCircle }).IsAnyError);

            // An instruction saved again as ready to execute is the accepted one of its first version.
            var draft = new Instruction(discounted.OpenItem, null, discounted.Date, -238m, -238m, discounted.Target, Bank, "7E7E7E7E");
            var accepted = new Instruction(discounted.OpenItem, null, discounted.Date, -238m, -238m, discounted.Target, Bank, "7E7E7E7E", true);
            // Both versions share one uid; the second is marked ready to execute.
            var tracker = new OpenItemInstructionTracker(new[] { draft, accepted });
            // The tracker lists only the first version and reaches the accepted one through it.
            Assert.Equal(new[] { draft }, tracker.GetInstructions());
            Assert.Same(accepted, tracker.GetInstructionAccepted(draft));
            Assert.False(tracker.GetStatusTransmitted(draft));
            // The stored instruction 9F8E7D6C counts as transmitted.
            Assert.True(new OpenItemInstructionTracker(new[] { Instruction("9F8E7D6C") }).GetStatusTransmitted(Instruction("9F8E7D6C")));
        }

        [Fact]
        public void IbanBicAndCharsetRulesHold()
        {
            Assert.True(SepaIBAN.IsValid(IBAN));
            // Changing one digit breaks the checksum, and a missing digit breaks the length.
            Assert.False(SepaIBAN.IsValid("DE89370400440532013001"));
            Assert.False(SepaIBAN.IsValid("DE8937040044053201300"));
            Assert.Equal("DE", SepaIBAN.GetCountryCode(IBAN));
            // The account number is padded to ten digits before the IBAN is built; an eleven-digit
            // number yields no IBAN.
            Assert.Equal(IBAN, Iban.CreateIban("37040044", "532013000"));
            Assert.Equal(string.Empty, Iban.CreateIban("37040044", "12345678901"));
            Assert.Equal("COBADEFFXXX", GermanBank.GetBicByBankCodeNumber("37040044"));
            // A BIC has 8 or 11 upper-case characters, with letters where a digit was tried here.
            Assert.True(SepaBIC.IsValid("COBADEFF") && SepaBIC.IsValid("COBADEFFXXX"));
            Assert.False(SepaBIC.IsValid("COBADEF") || SepaBIC.IsValid("cobadeffxxx") || SepaBIC.IsValid("COBA1EFFXXX"));
            Assert.True(SepaUtil.CheckCharset("Rechnung 4711/2026 (Strom) - Rest: 1,00 + 2.00'?"));
            // Umlauts and the ampersand fall outside the SEPA charset.
            Assert.False(SepaUtil.CheckCharset("Grüße & Dank"));

            // A German IBAN supplies missing bank code and account number; an invalid one is refused.
            var account = UtilSubsembly.CreateFinAccount("Musterverein e.V.", string.Empty, string.Empty, "COBADEFFXXX", IBAN);
            // The German IBAN supplies the bank code and account number left empty.
            Assert.Equal(("37040044", "0532013000"), (account.BankCode, account.AcctNo));
            Assert.Throws<ArgumentException>(() => UtilSubsembly.CreateFinAccount("X", string.Empty, string.Empty, "COBADEFFXXX", "DE89370400440532013001"));
        }

        [Fact]
        public void BalanceContinuityIsCheckedAndRecomputed()
        {
            var movements = Import("statement.mt940", DtaAccount(IBAN));
            // The check holds for the first date given but not for the later one.
            Assert.True(UtilSubsembly.IsEntryDateContinuing(movements, new DateTime(2026, 2, 1)));
            Assert.False(UtilSubsembly.IsEntryDateContinuing(movements, new DateTime(2026, 2, 7)));

            movements[1].Balance += 10m;
            // Adding 10 to one balance breaks continuity.
            Assert.False(movements.IsBalanceContinuing());

            // Without a start value, balances are recomputed from the first movement's
            // pre-balance, giving back 2276.5.
            UtilSubsembly.AdjustBalance(movements);
            Assert.True(movements.IsBalanceContinuing());
            Assert.Equal(2276.5m, movements[2].Balance);

            UtilSubsembly.AdjustBalance(movements, 1000m);
            // With a start of 1000: 1000 + 60 = 1060, then 1060 − 45.5 = 1014.5, then 1014.5 − 238
            // = 776.5.
            Assert.Equal(new[] { 1060m, 1014.5m, 776.5m }, movements.Select(m => m.Balance));
            // BalanceOriginal keeps the balance before recomputing, 2500 + 60 = 2560.
            Assert.Equal(2560m, movements[0].BalanceOriginal);
        }

        [Fact]
        public void StoredPaymentObjectsComeBackLinked()
        {
            var account = _facade.GetAvailable<BankingAccount>().OfType<BankingAccountFinTs>().Single();
            Assert.Equal((IBAN, "COBADEFFXXX", "Commerzbank", "Musterverein e.V."), (account.Iban, account.Bic, account.Bank, account.Owner));
            Assert.True(account.IsUsable);

            var movements = _facade.Select<BankMovement>();
            var executed = Instruction("A1B2C3D4");
            Assert.True(executed.Transmitted && executed.Booked);
            // Loading links the executed instruction to the first stored movement itself, not a
            // copy.
            Assert.Same(movements[0], executed.BankMovement);
            Assert.Equal(2, movements[0].CircleId);
            Assert.True(Instruction("9F8E7D6C").IsOpen);
            Assert.Equal(new[] { 2500m, 2560m, 2514.5m }, movements.Select(m => m.Balance));
            Assert.Equal("DE98ZZZ09999999999", _facade.GetAvailable<PaymentSetting>().Single().CreditorId);
            var protocol = _facade.Select<TransferProtocol>().Single();
            Assert.Equal((BankingType.FinTs, account.Contact), (protocol.BankingType, protocol.BankingContact));
            Assert.Contains("HIRMS 0020", protocol.TransferInformation);

            var booking = new BankMovementBooking(movements[2], 4);
            _facade.Save(booking);
            Assert.Same(booking, movements[2].Booking);
            // The raw query reads the stored row back, proving Save wrote the circle id and not
            // only the in-memory link.
            Assert.Equal(4, Convert.ToInt32(DatabaseFixture.Scalar("SELECT id_accounting_circle FROM bank_movement_booking WHERE bank_movement = 3")));
        }
    }
}
