/*
 * Static helpers that translate between the payment library's own types (BankingAccount,
 * Instruction, BankMovement) and the Subsembly FinTS, SEPA and SWIFT objects. For outgoing
 * payments, an instruction becomes a domestic, international, SEPA credit-transfer or SEPA
 * direct-debit order. CreateFinAccount supplies the account data, CreatePurpose with
 * SetUidInLastPurposeLine or CreateRemittanceInformation supplies the purpose text, and
 * ToSepaString cleans names and texts before a builder produces a FinOrder. For incoming data,
 * GetBankMovements builds and sends a statement order, then routes the MT940 or camt reply through
 * CreateBankMovements or ProcessSepaCamtStatement, which convert each entry and derive running
 * balances. The only shared state is one Random for UIDs and a lazily created banks file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Subsembly.FinTS;
using Subsembly.FinTS.Forms;
using Subsembly.FinTS.Banks;
using Subsembly.Sepa;
using Subsembly.Swift;

using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.Payment.Lib.Properties;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Static so that GetNewBankMovements and IsBalanceContinuing can act as extension methods on
    /// movement collections.
    /// </summary>
    public static class UtilSubsembly
    {
        #region public methods
        
        /// <summary>
        /// Overwrites each movement's Balance in array order, starting from preBalance and adding
        /// each Amount: preBalance 100 with amounts 20 and -5 gives balances 120 and 115.
        /// </summary>
        public static void AdjustBalance(BankMovement[] bankMovements, decimal preBalance)
        {
            foreach (BankMovement bankMovement in bankMovements)
            {
                bankMovement.Balance = preBalance = preBalance + bankMovement.Amount; // preBalance ist remanent
            }
        }

        /// <summary>
        /// Recomputes the chain from the first movement's own data: its Balance minus its Amount is
        /// taken as the starting balance, so the first balance stays unchanged and every later
        /// balance is rebuilt from the amounts. An empty array is left untouched.
        /// </summary>
        public static void AdjustBalance(BankMovement[] bankMovements)
        {
            if(bankMovements.None())
            {
                return;
            }
            BankMovement lastBankMovement = bankMovements.First();
            decimal preBalance = lastBankMovement.Balance - lastBankMovement.Amount;

            foreach (BankMovement bankMovement in bankMovements)
            {
                bankMovement.Balance = preBalance = preBalance + bankMovement.Amount;
            }
        }
        
        /// <summary>
        /// Returns the account number with all whitespace removed, or an empty string when the
        /// input is null, empty or rejected by BankMovement.IsValidBankAccountNumber, so callers
        /// only ever test for emptiness.
        /// </summary>
        public static string BankAccountNumber(string s)
        {
            if (string.IsNullOrEmpty(s))
            { 
                return string.Empty;
            }

            // Whitespace is stripped before validation, so " 123 456 " is checked and returned as
            // "123456".
            string toValidate = new string(s.ToCharArray().WhereNot(char.IsWhiteSpace).ToArray());
            if (!BankMovement.IsValidBankAccountNumber(toValidate))
            {
                return string.Empty;
            }

            return toValidate;
        }

        /// <summary>
        /// Maps a camt statement entry into a BankMovement using only the first element of
        /// TransactionDetails. The counterparty side is picked by the credit/debit indicator: for a
        /// debit the money went to the creditor, so the creditor's bank code, account and name are
        /// used, and for a credit the debtor's are used.
        /// </summary>
        public static BankMovement ConvertToBankMovement(SepaStatementEntry statementEntry, BankingAccount bankingAccount)
        {
            SepaTransactionDetails transactionDetail = statementEntry.TransactionDetails[0];

            string source = bankingAccount.BankCodeNumber;
            string accountNoSource = bankingAccount.AccountNumber;

            string bankCodeTarget = statementEntry.Amount.CreditDebitIndicator == SepaCreditDebitIndicator.Debit ? transactionDetail.CreditorAccount.BankCode : transactionDetail.DebtorAccount.BankCode;
            string bankCodeTargetValue = bankCodeTarget ?? string.Empty;

            string accountNoTarget = statementEntry.Amount.CreditDebitIndicator == SepaCreditDebitIndicator.Debit ? transactionDetail.CreditorAccount.AcctNo : transactionDetail.DebtorAccount.AcctNo;
            string accountNoTargetValue = accountNoTarget ?? string.Empty;

            string targetOwnerName = statementEntry.Amount.CreditDebitIndicator == SepaCreditDebitIndicator.Debit ? transactionDetail.Creditor.Name : transactionDetail.Debtor.Name;
            string targetOwnerValue = targetOwnerName ?? string.Empty;
            // The counterparty name is capped at 512 characters before it is stored in the
            // movement.
            if (targetOwnerValue.Length > 512)
            {
                targetOwnerValue = targetOwnerValue.LeftMax(512);
            }

            // camt entries carry no prima nota number, so the slot that the SWIFT overload fills
            // with PrimaNotaNo stays empty here.
            string transacionType = string.Empty; // no value
            string additionalEntryInformation = statementEntry.AdditionalEntryInformation ?? string.Empty;

            decimal amount = statementEntry.Amount.Value;
            string currency = statementEntry.Amount.Currency;

            // Only the date part is kept, so booking and value dates carry no time of day.
            DateTime bookDate = statementEntry.BookingDate.Date;
            DateTime entryValueDate = statementEntry.ValueDate.Date;

            string endToEndId = transactionDetail.EndToEndId ?? string.Empty;
            string mandateIdentification = transactionDetail.MandateIdentification ?? string.Empty;
            // The creditor scheme id is always read from the Creditor, whichever side the
            // counterparty is on.
            string sepaCreditorId = transactionDetail.Creditor.CreditorSchemeIdentification ?? string.Empty;
            // Without remittance lines the movement gets an empty purpose array; otherwise
            // GetPurposeLines extracts the part after the SVWZ+ tag.
            string[] purposeLines = transactionDetail.RemittanceInformationLines == null ? new string[0] : GetPurposeLines(transactionDetail.RemittanceInformationLines);

            return new BankMovement(
                bankingAccount.Account,
                source, accountNoSource,
                bankCodeTargetValue, accountNoTargetValue, targetOwnerValue,
                transacionType, additionalEntryInformation,
                amount, currency,
                bookDate, entryValueDate,
                endToEndId, mandateIdentification, sepaCreditorId,
                purposeLines);
        }

        /// <summary>
        /// Maps one MT940 statement line into a BankMovement. The parameter positions match the
        /// camt overload, so PrimaNotaNo fills the transaction-type slot and EntryText fills the
        /// additional-information slot. Null texts become empty strings and the amount is taken as
        /// signed from DecValue.
        /// </summary>
        public static BankMovement ConvertToBankMovement(SwiftStatementLine line, BankingAccount bankingAccount)
        {
            string source = bankingAccount.BankCodeNumber;
            string accountNoSource = bankingAccount.AccountNumber;

            string bankCodeTarget = line.PayeePayerBankCode ?? string.Empty;
            string accountNoTarget = line.PayeePayerAcctNo ?? string.Empty;
            string targetOwner = line.PayeePayerName ?? string.Empty;

            string primaNotaNo = line.PrimaNotaNo ?? string.Empty;
            string entryText = line.EntryText ?? string.Empty;

            decimal amount = line.DecValue;
            string currency = line.Currency;

            DateTime bookDate = line.EntryDate.ToDateTime();
            DateTime entryValueDate = line.ValueDate.ToDateTime();

            string endToEndId = line.EndToEndId ?? string.Empty;
            string mandateIdentification = line.MandateId ?? string.Empty;
            string sepaCreditorId = line.CreditorId ?? string.Empty;
            // Unlike the camt overload, PaymtPurpose is passed on without a null check.
            string[] purposeLines = GetPurposeLines(line.PaymtPurpose);

            return new BankMovement(
                bankingAccount.Account,
                source, accountNoSource,
                bankCodeTarget, accountNoTarget, targetOwner,
                primaNotaNo, entryText,
                amount, currency,
                bookDate, entryValueDate,
                endToEndId, mandateIdentification, sepaCreditorId,
                purposeLines);
        }

        /// <summary>
        /// Builds a synthetic movement that balances the account by adjustingAmount. It has no
        /// counterparty account and a fixed counterparty name and end-to-end id, so it can be told
        /// apart from bank-delivered movements. The same date is used for booking and value, and
        /// daysAfterLastUpdate is formatted into the single purpose line.
        /// </summary>
        public static BankMovement CreateAdjustingBankMovement(BankingAccount bankingAccount, decimal adjustingAmount, string currency, DateTime entryValueDate, int daysAfterLastUpdate)
        {
            return new BankMovement(
                bankingAccount.Account,
                bankingAccount.BankCodeNumber, bankingAccount.AccountNumber,
                string.Empty, string.Empty, "LanvaVan Zahlungsverkehr",
                string.Empty, Resources.AdjustingBankMovementTransactionType,
                adjustingAmount, currency,
                entryValueDate, entryValueDate,
                "LANVAVAN-XXX-XXX", string.Empty, string.Empty,
                new string[] { string.Format(Resources.AdjustingBankMovmentPurpose, daysAfterLastUpdate) });
        }

        /// <summary>
        /// Converts one MT940 statement into movements whose Balance is the balance after each
        /// line, working backwards from the given balance, which callers pass as the statement's
        /// closing balance.
        /// </summary>
        public static List<BankMovement> CreateBankMovements(BankingAccount bankingAccount, SwiftBalance balance, SwiftStatement statement)
        {
            Condition.ArgumentIsNotNull(bankingAccount, "bankingAccount");
            Condition.ArgumentIsNotNull(balance, "balance");
            Condition.ArgumentIsNotNull(statement, "statement");


            // The lines are walked newest first: each movement gets the current running balance,
            // then its amount is subtracted to give the balance before it. With a closing balance
            // of 100 and lines +30 then -10, the -10 line gets 100 and the running value becomes
            // 110; the +30 line gets 110 and the running value becomes 80.
            List<SwiftStatementLine> lines = statement.StatementLines.OfType<SwiftStatementLine>().ToList();
            lines.Reverse();
            decimal runningBalance = balance.DecValue;

            List<BankMovement> bankMovements = new List<BankMovement>();
            foreach (SwiftStatementLine line in lines)
            {
                BankMovement movement = ConvertToBankMovement(line, bankingAccount);

                /// fillBalance
                movement.Balance = runningBalance;
                bankMovements.Add(movement);

                runningBalance -= line.DecValue;
            }

            // Restores chronological order, so the example yields +30 with balance 110 followed by
            // -10 with balance 100.
            bankMovements.Reverse();

            return bankMovements;
        }

        /// <summary>
        /// je uid ein 8-stelliger String aus den Zeichen ABCDEF0123456789
        /// </summary>
        public static string CreateDtaUid()
        {
            // Each character is drawn independently from _UID_CHARS through the shared _Random, so
            // two calls can in principle return the same UID.
            char[] uid = new char[_UID_LENGTH];
            for (int i = 0; i < uid.Length; i++)
            {
                int index = _Random.Next(_UID_CHARS.Length);
                char c = _UID_CHARS[index];
                uid[i] = c;
            }

            return new string(uid);
        }

        /// <summary>
        /// Passes the account's owner, bank code, account number, BIC and IBAN to the string
        /// overload.
        /// </summary>
        public static FinAcct CreateFinAccount(BankingAccount bankingAccount)
        {
            Condition.ArgumentIsNotNull(bankingAccount, "bankingAccount");

            return CreateFinAccount(bankingAccount.Owner, bankingAccount.BankCodeNumber, bankingAccount.AccountNumber, bankingAccount.Bic, bankingAccount.Iban);
        }

        /// <summary>
        /// Builds a FinAcct after validating IBAN and BIC. Account number and bank code are
        /// normalized through BankAccountNumber and SortCode, and either one comes back empty when
        /// invalid.
        /// </summary>
        public static FinAcct CreateFinAccount(string owner, string bankCodeNumber, string accountNumber, string bic, string iban)
        {
            Condition.ArgumentIs(iban, SepaIBAN.IsValid, "iban");
            Condition.ArgumentIs(bic, SepaBIC.IsValid, "bic");

            string accountNo = UtilSubsembly.BankAccountNumber(accountNumber);
            string bankCode = UtilSubsembly.SortCode(bankCodeNumber);
            // For German IBANs (country code, two check digits, eight-digit bank code, ten-digit
            // account number), a missing account number is taken from IBAN positions 12 to 21 and
            // a missing bank code from positions 4 to 11.
            bool isMainlyGerman = !string.IsNullOrWhiteSpace(iban) && iban.StartsWith("DE");
            if (isMainlyGerman)
            {
                if (string.IsNullOrWhiteSpace(accountNo))
                {
                    accountNo = iban.Substring(12, 10);
                }

                if (string.IsNullOrWhiteSpace(bankCode))
                {
                    bankCode = iban.Substring(4, 8);
                }
            }


            return new FinAcct()
            {
                BankCode = bankCode,
                AcctNo = accountNo,
                HolderName = owner,
                BIC = bic,
                IBAN = iban
            };
        }

        /// <summary>
        /// Builds an international remittance from the instruction. The purpose is limited to four
        /// lines of 35 characters with the UID at the end, both holder names are cut to two such
        /// lines, and charges are shared between the parties.
        /// </summary>
        public static FinIntRemitt CreateInternationalRemitt(BankingAccount bankingAccount, Instruction instruction)
        {
            Condition.ArgumentIsNotNull(bankingAccount, "bankingAccount");
            Condition.ArgumentIsNotNull(instruction, "instruction");
            // The instruction must belong to this banking account; a mismatch fails the argument
            // check before any FinTS object is built.
            Condition.ArgumentIs(instruction, i => i.Source == bankingAccount.Account, "instruction");

            int maxPurposeLineLenth = 35;
            SwiftAmt swiftAmount = CreateSwiftAmount(instruction);
            List<string> purposeLines = CreatePurpose(instruction, maxPurposeLineLenth, 4);
            SetUidInLastPurposeLine(purposeLines, maxPurposeLineLenth, instruction.Uid);

            FinAcct source = CreateFinAccount(bankingAccount);
            FinAcct target = CreateTargetFinAccount(instruction);            

            FinIntRemitt finRemitt = new FinIntRemitt()
            {
                OrderingCustAcct = source,
                PayeeAcct = target,
                Amount = swiftAmount,
                OrderingCustName = new SwiftTextLines(GetFinActHolderName(source, maxPurposeLineLenth)),
                PayeeName = new SwiftTextLines(GetFinActHolderName(target, maxPurposeLineLenth)),
                CostBearer = FinIntRemittCostBearer.ChargeAllSharedSepartly
            };
            finRemitt.PaymtPurpose.SetLines(purposeLines.ToArray());

            return finRemitt;
        }

        /// <summary>
        /// Wraps CreateInternationalRemitt and lets the given builder turn the remittance into a
        /// sendable order.
        /// </summary>
        public static FinOrder CreateOrder(FinInternationalRemittBuilder builder, BankingAccountFinTs bankingAccount, Instruction instruction)
        {
            Condition.ArgumentIsNotNull(builder, "builder");
            Condition.ArgumentIsNotNull(bankingAccount, "bankingAccount");
            Condition.ArgumentIsNotNull(instruction, "instruction");

            FinIntRemitt finRemitt = CreateInternationalRemitt(bankingAccount, instruction);

            FinOrder order = builder.Build(finRemitt);
            return order;
        }

        /// <summary>
        /// Uses the instruction's Purpose, or its ToString text when Purpose is null, cut into
        /// lines of maxPurposeLineLength.
        /// </summary>
        public static List<string> CreatePurpose(Instruction instruction, int maxPurposeLineLength, int maxPurposeLineCount)
        {
            string purpose = (instruction.Purpose ?? instruction.ToString());

            List<string> lines = SplitToPurposeLines(purpose, maxPurposeLineLength, maxPurposeLineCount);            
            // SplitToPurposeLines has already capped the line count, so this step only repeats the
            // cap when the count is positive.
            if (maxPurposeLineCount > 0 && lines.Count > maxPurposeLineCount)
            {
                lines = lines.Take(maxPurposeLineCount).ToList();
            }

            // Adds at most one empty line, which gives SetUidInLastPurposeLine a free line for the
            // UID: with a limit of 4 and two text lines, the result has three lines and the UID
            // goes on the empty third one.
            if (lines.Count < maxPurposeLineCount)
            {
                lines.Add("");
            }

            return lines;
        }

        /// <summary>
        /// Builds a domestic remittance with purpose lines of at most 27 characters and at most
        /// maxNoOfPurposeLines lines, ending in the instruction's UID. The text key depends on
        /// direction and on whether the item looks like salary.
        /// </summary>
        public static FinRemitt CreateRemitt(BankingAccount bankingAccount, Instruction instruction, int maxNoOfPurposeLines)
        {
            Condition.ArgumentIsNotNull(bankingAccount, "bankingAccount");
            Condition.ArgumentIsNotNull(instruction, "instruction");
            Condition.ArgumentIs(instruction, i => i.Source == bankingAccount.Account, "instruction");
            Condition.ArgumentIs(maxNoOfPurposeLines, (int lines) => lines >= 0, "maxNoOfPurposeLines");

            FinAcct source = CreateFinAccount(bankingAccount);
            FinAcct target = CreateTargetFinAccount(instruction);
            SwiftAmt swiftAmount = CreateSwiftAmount(instruction);
            string purposeKey = CreateTextKey(instruction);

            int maxPurposeLineLenth = 27;

            List<string> lines = CreatePurpose(instruction, maxPurposeLineLenth, maxNoOfPurposeLines);
            SetUidInLastPurposeLine(lines, maxPurposeLineLenth, instruction.Uid);


            FinRemitt finRemitt = new FinRemitt()
            {
                OrderingCustAcct = source,
                PayeePayerAcct = target,
                PayeePayerName = GetFinActHolderName(target, maxPurposeLineLenth),
                Amount = swiftAmount,
                TextKey = purposeKey,
                PaymtPurpose = lines.ToArray(),
                ScheduledDate = new SwiftDate(instruction.Date.Minimal(DateTime.Today))
            };

            return finRemitt;
        }

        /// <summary>
        /// Builds the SEPA remittance text, at most 140 characters in total, with the UID at the
        /// end. A UID of 8 characters gives a 9-character suffix, so the purpose is cut to 131
        /// characters and the result is exactly 140 characters at most.
        /// </summary>
        public static string CreateRemittanceInformation(Instruction instruction)
        {
            string instructionSepaString = ToSepaString(instruction.Purpose ?? instruction.ToString());
            string uidSuffix = " " + instruction.Uid;
            int uidPosStart = 140 - uidSuffix.Length;

            return instructionSepaString.LeftMax(uidPosStart) + uidSuffix;
        }

        /// <summary>
        /// Creates a single, non-batched SEPA direct-debit order for one instruction, with the
        /// banking account as creditor.
        /// </summary>
        public static FinOrder CreateSepaDebitOrder(FinSepaOrderBuilder builder, BankingAccountFinTs bankingAccount, Instruction instruction, string creditorId)
        {
            Condition.ArgumentIsNotNull(builder, "builder");
            // The builder must report IsSupported, otherwise the call fails with the given
            // message.
            Condition.ArgumentIs(builder, (FinSepaOrderBuilder b) => b.IsSupported, "builder", @"SEPA-Basis-Lastschriften sind nicht möglich.");
            Condition.ArgumentIsNotNull(bankingAccount, "bankingAccount");
            Condition.ArgumentIsNotNull(instruction, "instruction");

            
            FinAcct source = CreateFinAccount(bankingAccount);

            // Picks one of two direct-debit message versions, depending on whether the builder's
            // SupportedPainFormats contains _SEPA_PAIN_008_001_02.
            SepaWellKnownMessageInfos painFormat = GetSepaDebitFormatVersion(builder);
            SepaDocument sepaDocument = CreateSepaDocumentDirDebit(source, painFormat, creditorId, false, instruction);

            FinOrder order = builder.Build(source, sepaDocument);
            return order;
        }

        /// <summary>
        /// Builds one direct-debit message with a single payment information block, where source is
        /// the creditor, and one transaction per instruction, where the target account is the
        /// debtor. Each instruction must collect a positive amount and have a valid BIC and a
        /// non-empty valid IBAN.
        /// </summary>
        public static SepaDocument CreateSepaDocumentDirDebit(FinAcct source, SepaWellKnownMessageInfos painFormat, string creditorId, bool batch, params Instruction[] instructions)
        {
            Condition.ArgumentIsNotNull(source, "source");
            Condition.ArgumentIsNotNull(instructions, "instructions");
            Condition.ArgumentsAreNotEmpty(instructions, "instructions");
            Condition.ArgumentsAre(instructions, i => i.Paying > 0.0m, "instructions");
            Condition.ArgumentIs(instructions, @is => @is.All(i => SepaBIC.IsValid(i.TargetBic)), "instructions", "Mindestens eine Zahlungsanweisung mit fehlerhaftem BIC");
            Condition.ArgumentIs(instructions, @is => @is.All(i => SepaIBAN.IsValid(i.TargetIban) && !string.IsNullOrEmpty(i.TargetIban)), "instructions", "Mindestens eine Zahlungsanweisung mit fehlerhafter IBAN");

            SepaMessageInfo painInfo = SepaMessageInfo.Create(painFormat);
            SepaDirectDebitPaymentInitiation pain008xxx = (SepaDirectDebitPaymentInitiation)painInfo.NewMessage();
            pain008xxx.InitiatingParty.Name = ToSepaName(source.HolderName);
            SepaDirectDebitPaymentInformation paymentInformation = (SepaDirectDebitPaymentInformation)pain008xxx.NewPaymentInformation();
            paymentInformation.BatchBooking = batch ? SepaTriState.True : SepaTriState.False;

            paymentInformation.Creditor.Name = ToSepaName(source.HolderName);
            paymentInformation.CreditorAccountIBAN = new SepaIBAN(source.IBAN);
            paymentInformation.CreditorAgentBIC = new SepaBIC(source.BIC);
            // A single collection date serves every transaction: the earliest instruction date,
            // bounded by GetRequestedCollectionDate.
            paymentInformation.RequestedCollectionDate = GetRequestedCollectionDate(instructions);

            foreach (Instruction instruction in instructions)
            {                
                SepaDirectDebitTransactionInformation transactionInformation = (SepaDirectDebitTransactionInformation)paymentInformation.NewTransactionInformation();
                transactionInformation.Debtor.Name = ToSepaName(instruction.TargetOwner);
                transactionInformation.DebtorAccountIBAN = new SepaIBAN(instruction.TargetIban);
                transactionInformation.DebtorAgentBIC = new SepaBIC(instruction.TargetBic);
                transactionInformation.Amount = instruction.Paying;
                transactionInformation.RemittanceInformation = CreateRemittanceInformation(instruction);
                // The mandate signature date is the TermStart of the mandate's last entry, with
                // today as the fallback value passed to GetIfNotNull.
                transactionInformation.MandateDateOfSignature = instruction.Mandate.GetIfNotNull(m => m.GetLast().TermStart, DateTime.Today);
                transactionInformation.MandateIdentification = ToMandateIdentification(instruction);
                transactionInformation.CreditorSchemeIdentification = creditorId;
                // The instruction UID serves as the end-to-end id and also ends the remittance
                // text, so the booking can be matched back to the instruction.
                transactionInformation.EndToEndId = instruction.Uid;

                paymentInformation.TransactionInformations.Add(transactionInformation);
            }

            pain008xxx.PaymentInformations.Add(paymentInformation);

            return new SepaDocument(painInfo, pain008xxx);
        }

        /// <summary>
        /// Credit-transfer counterpart of CreateSepaDocumentDirDebit. Here source is the debtor and
        /// each target is a creditor, and every instruction must have a negative Paying, which is
        /// negated into a positive transfer amount.
        /// </summary>
        public static SepaDocument CreateSepaDocumentRemitt(SepaWellKnownMessageInfos painFormat, FinAcct source, bool batch, params Instruction[] instructions)
        {
            Condition.ArgumentIsNotNull(source, "source");
            Condition.ArgumentIsNotNull(instructions, "instructions");
            Condition.ArgumentIs(instructions, @is => @is.Any(), "instruction");
            Condition.ArgumentIs(instructions, @is => @is.All(i => i.Paying < 0.0m), "instruction");
            Condition.ArgumentIs(instructions, @is => @is.All(i => SepaBIC.IsValid(i.TargetBic)), "instructions", "Mindestens eine Zahlungsanweisung mit fehlerhaftem BIC");
            Condition.ArgumentIs(instructions, @is => @is.All(i => SepaIBAN.IsValid(i.TargetIban) && !string.IsNullOrEmpty(i.TargetIban)), "instructions", "Mindestens eine Zahlungsanweisung mit fehlerhafter IBAN");

            SepaMessageInfo painInfo = SepaMessageInfo.Create(painFormat);
            SepaCreditTransferPaymentInitiation pain001xxx = (SepaCreditTransferPaymentInitiation)painInfo.NewMessage();
            pain001xxx.InitiatingParty.Name = ToSepaName(source.HolderName);
            SepaCreditTransferPaymentInformation paymentInformation = (SepaCreditTransferPaymentInformation)pain001xxx.NewPaymentInformation();
            paymentInformation.BatchBooking = batch ? SepaTriState.True : SepaTriState.False;

            paymentInformation.Debtor.Name = ToSepaName(source.HolderName);
            paymentInformation.DebtorAccountIBAN = new SepaIBAN(source.IBAN);
            paymentInformation.DebtorAgentBIC = new SepaBIC(source.BIC);
            // The execution date is the earliest instruction date, with Minimal applied against
            // today.
            paymentInformation.RequestedExecutionDate = instructions.Min(i => i.Date).Minimal(DateTime.Today);

            foreach (Instruction instruction in instructions)
            {
                SepaCreditTransferTransactionInformation transactionInformation = (SepaCreditTransferTransactionInformation)paymentInformation.NewTransactionInformation();
                transactionInformation.Creditor.Name = ToSepaName(instruction.TargetOwner);
                transactionInformation.CreditorAccountIBAN = new SepaIBAN(instruction.TargetIban);
                transactionInformation.CreditorAgentBIC = new SepaBIC(instruction.TargetBic);
                transactionInformation.Amount = -instruction.Paying;
                transactionInformation.RemittanceInformation = CreateRemittanceInformation(instruction);
                transactionInformation.EndToEndId = instruction.Uid;
                // Only payouts recognised as salary get a purpose code; all others get an empty
                // string.
                transactionInformation.PurposeCode = CreatePurposeCode(instruction);
                
                paymentInformation.TransactionInformations.Add(transactionInformation);
            }

            pain001xxx.PaymentInformations.Add(paymentInformation);

            return new SepaDocument(painInfo, pain001xxx);
        }

        /// <summary>
        /// Creates a single, non-batched SEPA credit-transfer order. The builder must carry bank
        /// parameters and the instruction must belong to the banking account.
        /// </summary>
        public static FinOrder CreateSepaRemittOrder(FinSepaOrderBuilder builder, BankingAccountFinTs bankingAccount, Instruction instruction)
        {
            Condition.ArgumentIsNotNull(builder, "builder");
            Condition.ArgumentIs(builder, (FinSepaOrderBuilder b) => b.BankParamSegment != null, "builder", @"SEPA-Überweisungen sind nicht möglich.");
            Condition.ArgumentIsNotNull(bankingAccount, "bankingAccount");
            Condition.ArgumentIsNotNull(instruction, "instruction");
            Condition.ArgumentIs(instruction, i => i.Source == bankingAccount.Account, "instruction");


            FinAcct source = CreateFinAccount(bankingAccount);

            SepaWellKnownMessageInfos painFormat = GetSepaRemitFormatVersion(builder);
            SepaDocument sepaDocument = CreateSepaDocumentRemitt(painFormat, source, false, instruction);

            FinOrder order = builder.Build(source, sepaDocument);
            return order;
        }

        /// <summary>
        /// Fetches account movements over FinTS. It builds an MT940 or camt order for the account,
        /// executes it on the contact's FinContact, records the trace in a TransferProtocol and
        /// converts the booked data according to the order type.
        /// </summary>
        public static BankMovementsTransferResult GetBankMovements(BankingAccountFinTs bankingAccount)
        {
            BankingContactFinTs contact = (BankingContactFinTs)bankingAccount.Contact;
            FinContact finContact = contact.FinContact;
            FinAcct finAccount = CreateFinAccount(bankingAccount.Owner, bankingAccount.BankCodeNumber, bankingAccount.AccountNumber, bankingAccount.Bic, bankingAccount.Iban);

            FinOrder movementOrder = CreateFinOrderCollectingBankMovements(finContact, finAccount);
            // When the bank allows neither order type, the method returns an empty result that has
            // error texts but no transfer protocol, because nothing was sent.
            if (movementOrder == null)
            {
                return new BankMovementsTransferResult(new BankMovement[0], null)
                {
                    MessageTextError = Resources.MessageTextBankMovementCollectionOverFinTSNotSupported,
                    MessageCaptionError = Resources.CaptionGetBankMovements
                };
            }

            // FinScriptSendOrder.Execute performs the dialog; only its trace text is kept here,
            // and the booked data is read from movementOrder afterwards.
            string transferInformationTrace = GetTransferInformation(FinScriptSendOrder.Execute(null, finContact, movementOrder));
            TransferProtocol transferProtocol = new TransferProtocol(transferInformationTrace, bankingAccount, contact);            

            if (movementOrder is FinCamtStatement)
            {
                return GetBankMovementsOverCamt05X((FinCamtStatement)movementOrder, transferProtocol, bankingAccount);
            }

            if (movementOrder is FinAcctMvmtsSpecifiedPeriod)
            {
                return GetBankMovementsOverMt940((FinAcctMvmtsSpecifiedPeriod)movementOrder, transferProtocol, finAccount, bankingAccount);
            }

            // An order of any other type yields an empty result that still carries the protocol.
            return new BankMovementsTransferResult(new BankMovement[0], transferProtocol);
        }

        /// <summary>
        /// A statement belongs to the account if the IBANs are equal, or if both account number and
        /// bank code are equal.
        /// </summary>
        static bool IsBankingAccountRelated(SepaStatement sepaStatement, BankingAccount bankingAccount)
        {
            return (sepaStatement.Account.IBAN.IBAN == bankingAccount.Iban) || ((sepaStatement.Account.AcctNo == bankingAccount.AccountNumber) && (sepaStatement.Account.BankCode == bankingAccount.BankCodeNumber));
        }

        /// <summary>
        /// Uses the report's first statement that belongs to the account, or the report's Statement
        /// when none does; ProcessSepaCamtStatement then flags the mismatch.
        /// </summary>
        private static ProcessSepaCamtStatementResult GetBankMovementsOverCamt05X(SepaDocument sepaDocument, BankingAccount bankingAccount)
        {
            SepaBankToCustomerAccountReport bankToCustomerAccountReport = (SepaBankToCustomerAccountReport)sepaDocument.Message;
            SepaStatement sepaStatement = bankToCustomerAccountReport.Statements.FirstOrDefault(s => IsBankingAccountRelated(s, bankingAccount)) ?? bankToCustomerAccountReport.Statement;            
            return ProcessSepaCamtStatement(sepaStatement, bankingAccount);
        }

        /// <summary>
        /// Collects movements from the booked camt documents whose HBCI segment type or EBICS order
        /// type equals one of the two listed values.
        /// </summary>
        private static BankMovementsTransferResult GetBankMovementsOverCamt05X(FinCamtStatement camtOrder, TransferProtocol transferProtocol, BankingAccount bankingAccount)
        {
            List<BankMovement> bankMovements = new List<BankMovement>();

            // An error result is returned only when there are no booked documents at all.
            if ((camtOrder.BookedCamts.FirstOrDefault(sd => sd.HbciSegmentType == "HKCAZ" || sd.EbicsOrderType == "C52") ?? camtOrder.BookedCamts.FirstOrDefault()) == null)
            {
                return new BankMovementsTransferResult(new BankMovement[0], null)
                {
                    MessageTextError = Resources.MessageTextBankMovementCollectionNoneApplicableDataFromFinTSServer,
                    MessageCaptionError = Resources.CaptionGetBankMovements
                };
            }

            // If documents exist but none has a matching type, the result is empty, without error
            // texts and without a protocol.
            if (camtOrder.BookedCamts.Where(sd => sd.HbciSegmentType == "HKCAZ" || sd.EbicsOrderType == "C52").None())
            {
                return new BankMovementsTransferResult(new BankMovement[0], null);
            }

            foreach (SepaDocument sepaDocument in camtOrder.BookedCamts.Where(sd => sd.HbciSegmentType == "HKCAZ" || sd.EbicsOrderType == "C52"))
            {
                // A statement for another account contributes no movements here; its mismatch flag
                // is not carried into the result.
                ProcessSepaCamtStatementResult result = GetBankMovementsOverCamt05X(sepaDocument, bankingAccount);
                bankMovements.AddRange(result.BankMovements);
            }

            return new BankMovementsTransferResult(bankMovements.ToArray(), transferProtocol);
        }

        /// <summary>
        /// Converts booked MT940 data into movements. With no booked buffer, the result is empty
        /// but keeps the protocol.
        /// </summary>
        private static BankMovementsTransferResult GetBankMovementsOverMt940(FinAcctMvmtsSpecifiedPeriod movementOrder, TransferProtocol transferProtocol, FinAcct finAccount, BankingAccountFinTs bankingAccount)
        {
            if(movementOrder.BookedTransBuffer == null)
            {
                return new BankMovementsTransferResult(new BankMovement[0], transferProtocol);
            }

            SwiftStatement[] statements = movementOrder.GetBooked() ?? new SwiftStatement[0];

            List<BankMovement> bankMovements = new List<BankMovement>();

            // When the statements come from more than one account number or IBAN, only statements
            // matching the requested account are kept; otherwise every statement is used, whatever
            // its account fields say.
            bool foundMixInAccounts = statements.Select(ss => ss.AccountNumber).Distinct().AreMultiple() || statements.Select(ss => ss.AccountIBAN).Distinct().AreMultiple();
            foreach (SwiftStatement statement in statements)
            {
                if (!foundMixInAccounts || statement.AccountNumber == finAccount.AcctNo || statement.AccountIBAN == finAccount.IBAN)
                {
                    bankMovements.AddRange(CreateBankMovements(bankingAccount, statement.ClosingBalance, statement));
                }
            }

            return new BankMovementsTransferResult(bankMovements.ToArray(), transferProtocol);
        }

        /// <summary>
        /// Converts a camt statement into movements with running balances. Closing available is
        /// preferred over closing booked, and a missing balance counts as 0.
        /// </summary>
        public static ProcessSepaCamtStatementResult ProcessSepaCamtStatement(SepaStatement sepaStatement, BankingAccount bankingAccount)
        {
            List<BankMovement> bankMovements = new List<BankMovement>();
            SepaBalance balance = sepaStatement.Balances.FirstOrDefault(b => b.Type == SepaBalanceType.ClosingAvailable);
            if (balance == null)
            {
                balance = sepaStatement.Balances.FirstOrDefault(b => b.Type == SepaBalanceType.ClosingBooked);
            }
            // The closing balance less the entries is the balance before the first entry.
            decimal balanceValue = (balance?.Amount.Value ?? 0.0m) - sepaStatement.Entries.Sum(e => e.Amount.Value);
            // The mismatch is only reported after the balance has been computed; the result then
            // has no movements, and its account text is the IBAN if valid, otherwise bank code, a
            // space and account number.
            if (!IsBankingAccountRelated(sepaStatement, bankingAccount))
            {
                string sepaStatementAccountInformation = SepaIBAN.IsValid(sepaStatement.Account.IBAN.IBAN) ? sepaStatement.Account.IBAN.IBAN : sepaStatement.Account.BankCode + " " + sepaStatement.Account.AcctNo;
                return new ProcessSepaCamtStatementResult(new BankMovement[0])
                {
                    BankAccountMissmatchError = true,
                    AccountInformation = sepaStatementAccountInformation
                };
            }

            foreach (SepaStatementEntry entry in sepaStatement.Entries)
            {
                BankMovement bankMovement = ConvertToBankMovement(entry, bankingAccount);
                // Rebuilds the balance forwards: closing 100 with entries +30 and -10 gives a
                // start of 80, then balances 110 and 100.
                bankMovement.Balance = balanceValue = balanceValue + bankMovement.Amount;
                bankMovements.Add(bankMovement);                
            }

            return new ProcessSepaCamtStatementResult(bankMovements.ToArray());
        }

        /// <summary>
        /// Returns the cached banks file, creating and loading it on first use.
        /// </summary>
        public static FinBanksFile GetBanksFile()
        {
            return _banksFile ?? CreateBanksFile();
        }

        /// <summary>
        /// Returns the received movements that have no counterpart among the existing ones, in
        /// received order. Only the last 30 days before the newest existing entry date are compared
        /// on both sides. Each match uses up one existing movement, so if two equal movements exist
        /// and three are received, one is reported as new.
        /// </summary>
        public static List<BankMovement> GetNewBankMovements(this List<BankMovement> existing, List<BankMovement> received)
        {
            // With no existing movements the date stays at DateTime.MinValue, and the received
            // list is then taken whole instead of filtered.
            DateTime lasteDateExistingMovement = existing.Any() ? existing.Select(m => m.EntryDate).Max() : DateTime.MinValue;
            existing = existing.Where(m => m.EntryDate >= lasteDateExistingMovement.AddDays(_DAY_BACKWARDS_FOR_BANK_MOVEMENTS)).ToList();

            var relevantReceived = lasteDateExistingMovement > DateTime.MinValue ? received.Where(m => m.EntryDate >= lasteDateExistingMovement.AddDays(_DAY_BACKWARDS_FOR_BANK_MOVEMENTS)).ToList() : received;

            List<BankMovement> unEqual = new List<BankMovement>(existing);
            List<BankMovement> totallyNew = new List<BankMovement>();
            BankMovementComparer comparer = new BankMovementComparer();

            foreach (BankMovement receivedMovement in relevantReceived)
            {
                if (unEqual.Contains(receivedMovement, comparer))
                {
                    for (int i = 0; i < unEqual.Count; i++) // removes one (not all) item from unEqual list
                    {
                        if (comparer.Equals(unEqual[i], receivedMovement))
                        {
                            unEqual.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    totallyNew.Add(receivedMovement);
                }
            }

            return totallyNew;
        }

        /// <summary>
        /// Computes the collection date from the earliest instruction date, with Minimal applied
        /// against the next working day.
        /// </summary>
        public static DateTime GetRequestedCollectionDate(params Instruction[] instructions)
        {
            Condition.ArgumentIsNotNull(instructions, "instructions");
            Condition.ArgumentsAreNotEmpty(instructions, "instructions");

            return instructions.Min(i => i.Date).Minimal(DateTime.Today.AddWorkingDays(1));
        }

        /// <summary>
        /// Returns the send trace with empty lines dropped and line breaks normalized, or a fixed
        /// German notice when there is no trace.
        /// </summary>
        public static string GetTransferInformation(FinScriptSendOrder finScriptSendOrder)
        {
            if (string.IsNullOrWhiteSpace(finScriptSendOrder.Trace))
            {
                return "Es wurden keine Übertragungsinformationen bereitgestellt.";
            }

            string[] trace = finScriptSendOrder.Trace.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            // The capacity is just the line count, used as an initial size hint.
            StringBuilder sb = new StringBuilder(trace.Length);
            foreach (string line in trace)
            {
                sb.AppendLine(line);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sets static product identification on FinDialog, which applies to every FinTS dialog
        /// opened afterwards in the process.
        /// </summary>
        public static void InitializeFinDialog()
        {
            FinDialog.ProductRegisterNo = _FINTS_PRODUCT_REGISTRATION_NUMBER;
            FinDialog.ProductVersion = _FINTS_PRODUCT_VERSION;
        }

        /// <summary>
        /// Checks that each movement's PreBalance equals the previous movement's Balance; the first
        /// movement is not checked, and an empty sequence counts as continuing.
        /// </summary>
        public static bool IsBalanceContinuing(this IEnumerable<BankMovement> bankMovements)
        {
            decimal? lastBalance = null;

            foreach(BankMovement bankMovement in bankMovements)
            {
                if(lastBalance.HasValue && bankMovement.PreBalance != lastBalance)
                {
                    return false;
                }

                lastBalance = bankMovement.Balance;
            }

            return true;
        }

        /// <summary>
        /// Checks that entry dates never go backwards, starting from lastEntryDate; equal dates are
        /// allowed.
        /// </summary>
        public static bool IsEntryDateContinuing(IEnumerable<BankMovement> bankMovements, DateTime lastEntryDate)
        {
            foreach (BankMovement bankMovement in bankMovements)
            {
                if (lastEntryDate > bankMovement.EntryDate)
                {
                    return false;
                }

                lastEntryDate = bankMovement.EntryDate;
            }

            return true;
        }

        /// <summary>
        /// Dokumentation: https://www.fints.org/de/verbaende-und-gremien/sdtdf-sepa-daten-transfer-durchfuehrunsgempfehlungen
        /// Kapitel: 6.2.11: Feld: Entwicklungsinformation: Uid an letzter noch möglicher Position schreiben.
        /// </summary>
        public static void SetUidInLastPurposeLine(IList<string> purposeLines, int maxPurposeLineLength, string uid)
        {
            // The last line must exist; the UID itself may not be longer than one line.
            Condition.ArgumentIsNotNull(purposeLines, "purposeLines");
            Condition.ArgumentIsNotNull(uid, "uid");
            Condition.ArgumentIsInRangeIf(uid, uid.Length <= maxPurposeLineLength, "uid");

            // The reserve is based on _UID_LENGTH, not on uid.Length. With a limit of 27, a last
            // line of 19 or more characters is cut to 18, so that 18 characters, a space and 8 UID
            // characters fill exactly 27.
            if (purposeLines[purposeLines.Count - 1].Length >= maxPurposeLineLength - _UID_LENGTH)
            {
                purposeLines[purposeLines.Count - 1] = purposeLines[purposeLines.Count - 1].Substring(0, maxPurposeLineLength - _UID_LENGTH - 1);
            }

            // The separating space is added only when the line has text, so an empty last line
            // holds the UID alone.
            if (purposeLines.Last().Length > 0)
            {
                purposeLines[purposeLines.Count - 1] += " ";
            }
            purposeLines[purposeLines.Count - 1] += uid;
        }
        
        /// <summary>
        /// Accepts only digits after removing spaces, at most 8 of them; anything else returns an
        /// empty string, which CreateFinAccount can then replace from a German IBAN.
        /// </summary>
        public static string SortCode(string sortCodeString)
        {
            if (string.IsNullOrEmpty(sortCodeString))
            {
                return string.Empty;
            }

            string sortCode = sortCodeString.Replace(" ", string.Empty);
            if (string.IsNullOrEmpty(sortCode) || sortCode.Length > 8 || sortCode.Except("0123456789".ToCharArray()).Any())
            {
                return string.Empty;
            }

            return sortCode;
        }
        
        /// <summary>
        /// SEPA is used for direct debits only when the target IBAN and BIC are valid, a setting
        /// exists and it has a creditor id.
        /// </summary>
        public static bool UseSepa(Instruction instruction, PaymentSetting setting)
        {
            return InternalUseSepa(instruction, setting) && !string.IsNullOrWhiteSpace(setting.CreditorId);
        }

        /// <summary>
        /// For remittances, valid target IBAN and BIC, a setting and bank parameters for SEPA
        /// transfers are required.
        /// </summary>
        public static bool UseSepa(FinSepaSingRemittBuilder sepaRemittBuilder, Instruction instruction, PaymentSetting setting)
        {
            return InternalUseSepa(instruction, setting) && sepaRemittBuilder.BankParamSegment != null;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Writes the embedded FinBanks resource to a new temporary file and loads it from there.
        /// The file is assigned to _banksFile before loading.
        /// </summary>
        static FinBanksFile CreateBanksFile()
        {
            _banksFile = new FinBanksFile();
            string banksFilePath = Path.GetTempFileName();
            File.WriteAllBytes(banksFilePath, Properties.Resources.FinBanks);
            _banksFile.Load(banksFilePath);

            return _banksFile;
        }

        /// <summary>
        /// Prefers an MT940 period order and falls back to a camt order, each only if the builder
        /// is supported and the account's user parameters allow its segment type. The period runs
        /// from the builder's AcctMvmtDataCutoff days ago up to today. Returns null when neither
        /// applies.
        /// </summary>
        static FinOrder CreateFinOrderCollectingBankMovements(FinContact finContact, Subsembly.FinTS.FinAcct finAccount)
        {
            FinAcctInfo finAcctInfo = finContact.UPD.FindAccount(finAccount);
            FinAcctMvmtsSpecifiedPeriodBuilder movementBuilder = new FinAcctMvmtsSpecifiedPeriodBuilder(finContact);
            if (movementBuilder.IsSupported && finAcctInfo.IsAllowed(movementBuilder.OrderSegmentType))
            {
                return movementBuilder.Build(finAcctInfo.Acct, false, new SwiftDate(DateTime.Today.AddDays(-1 * movementBuilder.AcctMvmtDataCutoff)), new SwiftDate(DateTime.Today), 0, null);
            }

            FinCamtStatementBuilder finCamtStatementBuilder = new FinCamtStatementBuilder(finContact);
            if (finCamtStatementBuilder.IsSupported && finAcctInfo.IsAllowed(finCamtStatementBuilder.OrderSegmentType))
            {
                return finCamtStatementBuilder.Build(finAcctInfo.Acct, new SwiftDate(DateTime.Today.AddDays(-1 * finCamtStatementBuilder.AcctMvmtDataCutoff)), new SwiftDate(DateTime.Today));
            }

            return null;
        }

        /// <summary>
        /// Positive Paying means money is collected, so only payouts can receive the salary purpose
        /// code.
        /// </summary>
        static string CreatePurposeCode(Instruction instruction)
        {
            if (instruction.Paying > 0.0m)
            {
                return string.Empty;
            }

            if (IsSalary(instruction))
            {
                return _SEPA_SALARY_CODE;
            }

            return string.Empty;
        }

        /// <summary>
        /// The sign of Paying is dropped, because the direction is carried by the order type; the
        /// amount is always in euro.
        /// </summary>
        static SwiftAmt CreateSwiftAmount(Instruction instruction)
        {
            return new SwiftAmt(Math.Abs(instruction.Paying), _CURRENCY_EURO);
        }

        static FinAcct CreateTargetFinAccount(Instruction instruction)
        {
            return CreateFinAccount(instruction.TargetOwner, instruction.TargetBankCodeNumber, instruction.TargetAccountNumber, instruction.TargetBic, instruction.TargetIban);
        }

        /// <summary>
        /// Chooses the text key by direction first, then by salary detection: a collection gets
        /// _TEXT_KEY_AUTO_REFUND, a salary payout _TEXT_KEY_SALARY_REFUND, and any other payout
        /// _TEXT_KEY_REFUND.
        /// </summary>
        static string CreateTextKey(Instruction instruction)
        { 
            if (instruction.Paying > 0.0m)
            {
                return _TEXT_KEY_AUTO_REFUND;
            }

            if(UtilSubsembly.IsSalary(instruction))
            {
                return _TEXT_KEY_SALARY_REFUND;
            }
            
            return _TEXT_KEY_REFUND;
        }

        /// <summary>
        /// With 27-character lines the name keeps up to 54 characters, with 35-character lines up
        /// to 70.
        /// </summary>
        static string GetFinActHolderName(FinAcct target, int maxLineLength)
        {
            return target.HolderName.LeftMax(2 * maxLineLength); // 2 ist die Anzahl an möglichen Zeilen, 7,1 Format Person des BPD ist maßgeblich.
        }

        /// <summary>
        /// SEPA
        /// https://www.bundesbank.de/resource/blob/612648/c3a4fab7e53fab6a9fda1cbd2f2abd2f/mL/merkblatt-datei-nutzdaten-kreditwirtschaftlich-data.pdf
        /// Schlüsselspaltenbezeichnung
        /// Geschäftsvorfallcode 2 N
        /// Primarenotaspalte 72 AN
        /// SVWZ+ Die SVWZ enthält den Verwendungszweck, ergänzende Angaben zur Identifizierung
        /// des eingereichten Einzelsatzes beim Kunden sowie Textverwendungsschlüs-
        /// sel.[1]
        /// SVWZ+ als Teil der Primanotaspalte, so wird sie dann komprimiert
        /// </summary>
        static string[] GetPurposeLines(string[] paymentPurpose)
        {
            List<string> purposeLines = new List<string>();

            bool isPurpose = false;

            foreach (string purposeLine in paymentPurpose)
            {
                string trimmed = purposeLine.Trim();
                if (!isPurpose)
                {
                    isPurpose = trimmed.StartsWith("SVWZ+");
                    if (isPurpose)
                    {
                        trimmed = trimmed.Substring(5);
                    }                    
                }

                // A new pattern object is built for each line; the check runs after the SVWZ+
                // prefix has been stripped, so a tag right after it ends collection at once.
                if (isPurpose && new System.Text.RegularExpressions.Regex("^[A-Z]{4}\\+").IsMatch(trimmed))
                {
                    isPurpose = false;
                }

                if (isPurpose)
                {
                    purposeLines.Add(ToSepaString(trimmed));
                }
            }

            // If no tagged purpose is found, the original lines are returned unchanged, without
            // the SEPA character cleanup.
            return purposeLines.Any() ? purposeLines.ToArray() : paymentPurpose;
        }

        /// <summary>
        /// Picks one of two direct-debit message versions, depending on whether the builder lists
        /// _SEPA_PAIN_008_001_02.
        /// </summary>
        static SepaWellKnownMessageInfos GetSepaDebitFormatVersion(FinSepaOrderBuilder sepaOrderBuilder)
        {
            return sepaOrderBuilder.SupportedPainFormats.Contains(_SEPA_PAIN_008_001_02) ? SepaWellKnownMessageInfos.pain008xxx03 : SepaWellKnownMessageInfos.pain008xxx02;
        }

        /// <summary>
        /// Chooses pain001xxx03 when the builder lists _SEPA_PAIN_001_001_03, otherwise
        /// pain001xxx02.
        /// </summary>
        static SepaWellKnownMessageInfos GetSepaRemitFormatVersion(FinSepaOrderBuilder sepaOrderBuilder)
        {
            return sepaOrderBuilder.SupportedPainFormats.Contains(_SEPA_PAIN_001_001_03) ? SepaWellKnownMessageInfos.pain001xxx03 : SepaWellKnownMessageInfos.pain001xxx02;
        }

        /// <summary>
        /// Shared precondition for both UseSepa overloads: a setting must exist and the target's
        /// IBAN and BIC must both be valid.
        /// </summary>
        static bool InternalUseSepa(Instruction instruction, PaymentSetting setting)
        {
            if (setting == null)
            {
                return false;
            }

            if (!SepaIBAN.IsValid(instruction.TargetIban) || !SepaBIC.IsValid(instruction.TargetBic))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares case-insensitively: each keyword from the comma- or space-separated resource
        /// list is searched in the open item's name and description.
        /// </summary>
        static bool IsSalary(Instruction instruction)
        {
            return Resources.SalaryKeyWords.Split(new char[] {',', ' '}).Select(keyWord => keyWord.Trim().ToUpper()).Any(s => instruction.OpenItem.Name.ToUpper().Contains(s) || instruction.OpenItem.Description.ToUpper().Contains(s));
        }

        /// <summary>
        /// Each piece returned by Packages becomes one line; pieces beyond maxPurposeLineCount are
        /// dropped, so a count of 0 yields an empty list.
        /// </summary>
        static List<string> SplitToPurposeLines(string purpose, int maxPurposeLineLength, int maxPurposeLineCount)
        {
            List<string> lines = purpose.Packages(maxPurposeLineLength).Select(line => new string(line.ToArray())).ToList();

            if (lines.Count > maxPurposeLineCount)
            {
                lines.RemoveRange(maxPurposeLineCount, lines.Count - maxPurposeLineCount);
            }
            
            return lines;
        }

        /// <summary>
        /// Uses the mandate number, with the open item's main account number as the fallback given
        /// to GetIfNotNull. The result is cleaned to the SEPA character set, stripped of spaces and
        /// capped at 35 characters.
        /// </summary>
        static string ToMandateIdentification(Instruction instruction)
        {
            return ToSepaString(instruction.Mandate.GetIfNotNull(m => m.Number, instruction.OpenItem.MainAccount.Number)).Replace(" ", "").LeftMax(35);
        }

        /// <summary>
        /// SEPA party names are cleaned and capped at 70 characters.
        /// </summary>
        static string ToSepaName(string name)
        {
            return ToSepaString(name).LeftMax(70);
        }

        /// <summary>
        /// Text that already passes the SEPA character check is returned as is. Otherwise German
        /// umlauts and ß are spelled out ("Müller" becomes "Mueller") and every remaining character
        /// outside the Latin-1 and SEPA sets is removed.
        /// </summary>
        private static string ToSepaString(string s)
        {
            if (!SepaUtil.CheckCharset(s))
            {
                s = s.Replace("ü", "ue");
                s = s.Replace("ä", "ae");
                s = s.Replace("ö", "oe");
                s = s.Replace("Ü", "UE");
                s = s.Replace("Ä", "AE");
                s = s.Replace("Ö", "OE");
                s = s.Replace("ß", "ss");

                s = new string(s.Where(c => SepaUtil.IsLatin1(c) && SepaUtil.CheckCharset(c)).ToArray());
            }

            return s;
        }

        #endregion

        #region private fields

        /// <summary>
        /// One shared generator for all UIDs, so quick successive calls do not reuse the same seed.
        /// </summary>
        private static readonly Random _Random = new Random();
        /// <summary>
        /// Lazily filled cache for GetBanksFile; it stays null until the first call.
        /// </summary>
        private static FinBanksFile _banksFile;

        #endregion

        #region private constants

        const string _CURRENCY_EURO = "EUR";
        const string _FINTS_PRODUCT_REGISTRATION_NUMBER = "YOUR_FINTS_PRODUCT_REGISTRATION_NUMBER";
        const string _FINTS_PRODUCT_VERSION = "1.114";
        
        /// <summary>
        /// Negative because it is passed to AddDays to go back from the newest existing entry date.
        /// </summary>
        const int _DAY_BACKWARDS_FOR_BANK_MOVEMENTS = -30;
        const string _SEPA_SALARY_CODE = "SALA";
        const string _SEPA_PAIN_001_001_03 = "pain.001.001.03";
        const string _SEPA_PAIN_008_001_02 = "pain.008.001.02";
        const string _TEXT_KEY_AUTO_REFUND = "05";
        const string _TEXT_KEY_REFUND = "51";
        const string _TEXT_KEY_SALARY_REFUND = "53"; /// Gehalt, ...

        const string _UID_CHARS = "ABCDEF0123456789";
        /// <summary>
        /// Used by CreateDtaUid for the UID length and by SetUidInLastPurposeLine for the space it
        /// reserves at the end of the last line.
        /// </summary>
        const int _UID_LENGTH = 8;

        #endregion
    }
}
