/*
 * Decides whether a bank movement's correspondent side matches a payment instruction or a bank
 * contact. Against an instruction, the movement's account must equal the instruction's source.
 * Then either the classic pair or the SEPA pair must agree. The classic pair is the bank code and
 * account number, compared after left-padding with zeros. The SEPA pair is the IBAN, compared
 * exactly, and the BIC, compared after LeftMax(8). Against a bank contact, only the
 * classic-or-SEPA test applies.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    public static class BankMovementExtension
    {
        public static bool MatchBank(this BankMovement movement, Instruction instruction)
        {
            // The source account check short-circuits, so the contact checks run only when the
            // movement belongs to the instruction's own account.
            return MatchBankingAccount(movement, instruction) && (MatchClassicBankContact(movement, instruction) || MatchSepaBankContact(movement, instruction));
        }

        public static bool MatchBank(this BankMovement movement, Connectors.Lib.BankContact bankContact)
        {
            return MatchClassicBankContact(movement, bankContact) || MatchSepaBankContact(movement, bankContact);
        }

        private static bool MatchAccountNumber(string accountNumber1, string accountNumber2)
        {
            // Width 10: "123456" and "0000123456" both pad to "0000123456" and match.
            return MatchZeroPadded(accountNumber1, accountNumber2, 10);
        }

        private static bool MatchBankCodeNumber(string bankCodeNumber1, string bankCodeNumber2)
        {
            return MatchZeroPadded(bankCodeNumber1, bankCodeNumber2, 8);
        }
        private static bool MatchBankingAccount(BankMovement movement, Instruction instruction)
        {
            return instruction.Source == movement.Account;
        }

        private static bool MatchBic(string bic1, string bic2)
        {
            // Both BICs pass through LeftMax(8) before the comparison, and an empty or whitespace
            // BIC on either side never matches.
            return !string.IsNullOrWhiteSpace(bic1) && !string.IsNullOrWhiteSpace(bic2) && bic1.LeftMax(8) == bic2.LeftMax(8);
        }

        private static bool MatchClassicBankContact(BankMovement movement, Instruction instruction)
        {
            return MatchBankCodeNumber(instruction.TargetBankCodeNumber, movement.CorrespondentSortCode) && MatchAccountNumber(instruction.TargetAccountNumber, movement.CorrespondentBankAccountNumber);
        }

        private static bool MatchClassicBankContact(BankMovement movement, Connectors.Lib.BankContact bankContact)
        {
            return MatchBankCodeNumber(bankContact.BankCodeNumber, movement.CorrespondentSortCode) && MatchAccountNumber(bankContact.Number, movement.CorrespondentBankAccountNumber);
        }

        private static bool MatchIban(string iban1, string iban2)
        {
            return !string.IsNullOrWhiteSpace(iban1) && !string.IsNullOrWhiteSpace(iban2) && iban1 == iban2;
        }

        private static bool MatchSepaBankContact(BankMovement movement, Instruction instruction)
        {
            // In the SEPA case the movement's CorrespondentBankAccountNumber is read as the IBAN
            // and CorrespondentSortCode as the BIC.
            return MatchIban(movement.CorrespondentBankAccountNumber, instruction.TargetIban) && MatchBic(movement.CorrespondentSortCode, instruction.TargetBic);
        }

        private static bool MatchSepaBankContact(BankMovement movement, Connectors.Lib.BankContact bankContact)
        {
            return MatchIban(movement.CorrespondentBankAccountNumber, bankContact.Iban) && MatchBic(movement.CorrespondentSortCode, bankContact.Bic);
        }

        private static bool MatchZeroPadded(string number1, string number2, int totalWidth)
        {
            // Blank values never match, so two empty numbers are not equal. PadLeft leaves strings
            // longer than totalWidth unchanged, and those compare as they are.
            return !string.IsNullOrWhiteSpace(number1) && !string.IsNullOrWhiteSpace(number2) && number1.PadLeft(totalWidth, '0') == number2.PadLeft(totalWidth, '0');
        }
    }
}
