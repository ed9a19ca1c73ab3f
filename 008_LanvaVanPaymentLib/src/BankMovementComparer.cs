/*
 * Decides whether two bank movements describe the same booking even when their data is written
 * differently. Equals first brings account numbers to a common length. It then needs loose matches
 * on purpose and correspondent account, exact matches on sort code, dates, amount and currency,
 * and a compatible end-to-end id. Each private helper loosens one comparison: blanks count as
 * matching, punctuation in purposes is ignored, and a BIC or IBAN may stand in for a bank code or
 * a plain account number.
 */
using System;
using System.Collections.Generic;
using LanvaVan.Connectors.Lib;
using LanvaVan.MelnoFen.Lib;
using Subsembly.Sepa;

namespace LanvaVan.Payment.Lib
{
    public sealed class BankMovementComparer : IEqualityComparer<BankMovement>
    {
        public bool Equals(BankMovement x, BankMovement y)
        {
            Condition.ArgumentIsNotNull(x, "x");
            Condition.ArgumentIsNotNull(y, "y");

            var bankAccountNumber1 = x.BankAccountNumber;
            var bankAccountNumber2 = y.BankAccountNumber;
            // If one account number contains the other, the shorter one is left-padded with zeros
            // to the longer length, so 12345 and 0012345 both become 0012345. Numbers that do not
            // contain each other are compared unchanged.
            if (x.BankAccountNumber.Length != y.BankAccountNumber.Length)
            {
                if (x.BankAccountNumber.Contains(y.BankAccountNumber) || y.BankAccountNumber.Contains(x.BankAccountNumber))
                {
                    var maxLength = Math.Max(x.BankAccountNumber.Length, y.BankAccountNumber.Length);
                    if (x.BankAccountNumber.Length < maxLength)
                    {
                        bankAccountNumber1 = x.BankAccountNumber.PadLeft(maxLength, '0');
                    }
                    else if (y.BankAccountNumber.Length < maxLength)
                    {
                        bankAccountNumber2 = y.BankAccountNumber.PadLeft(maxLength, '0');
                    }
                }
            }
            if (IsPurposeEqual(x, y) &&
                x.SortCode == y.SortCode &&
                bankAccountNumber1 == bankAccountNumber2 &&
                IsEqualCorrespondentAccountInformation(x, y) &&
                x.EntryDate == y.EntryDate &&
                x.ValueDate == y.ValueDate &&
                x.Amount == y.Amount &&
                x.Currency == y.Currency)
            {
                // Passes when the ids are equal, or when one side is blank and the other holds the
                // NOTPROVIDED marker.
                return
                    x.EndToEndId == y.EndToEndId ||
                    (x.EndToEndId.IsNullOrWhiteSpace() && y.EndToEndId == Constants.END_TO_END_ID_NOT_PROVIDED) ||
                    (x.EndToEndId == Constants.END_TO_END_ID_NOT_PROVIDED && y.EndToEndId.IsNullOrWhiteSpace());
            }
            return false;
        }

        public int GetHashCode(BankMovement obj)
        {
            return obj.Purpose.GetHashCode();
        }

        private static bool IsEqualCorrespondentAccountInformation(BankMovement bm1, BankMovement bm2)
        {
            // Two valid IBANs are compared exactly, and none of the looser checks below are tried.
            if (SepaIBAN.IsValid(bm1.CorrespondentBankAccountNumber) && SepaIBAN.IsValid(bm2.CorrespondentBankAccountNumber))
            {
                return bm1.CorrespondentBankAccountNumber == bm2.CorrespondentBankAccountNumber;
            }
            // With a German IBAN on one side and a non-IBAN on the other, an IBAN is built from
            // the other side's sort code and number and compared. If that built IBAN is not valid,
            // control falls through to the last check.
            if (SepaIBAN.IsValid(bm1.CorrespondentBankAccountNumber) &&
                SepaIBAN.GetCountryCode(bm1.CorrespondentBankAccountNumber) == "DE" &&
                !SepaIBAN.IsValid(bm2.CorrespondentBankAccountNumber))
            {
                var iBan = Iban.CreateIban(bm2.CorrespondentSortCode, bm2.CorrespondentBankAccountNumber);
                if (SepaIBAN.IsValid(iBan))
                {
                    return bm1.CorrespondentBankAccountNumber == iBan;
                }
            }
            if (!SepaIBAN.IsValid(bm1.CorrespondentBankAccountNumber) &&
                SepaIBAN.IsValid(bm2.CorrespondentBankAccountNumber) &&
                SepaIBAN.GetCountryCode(bm2.CorrespondentBankAccountNumber) == "DE")
            {
                var iBan = Iban.CreateIban(bm1.CorrespondentSortCode, bm1.CorrespondentBankAccountNumber);
                if (SepaIBAN.IsValid(iBan))
                {
                    return bm2.CorrespondentBankAccountNumber == iBan;
                }
            }
            // Sort codes must match, be blank, or be a BIC for the other side's bank code. Account
            // numbers must match, be blank, or be contained in the other side's IBAN.
            if ((IsEqualOrEmpty(bm1.CorrespondentSortCode, bm2.CorrespondentSortCode) || SwitchedToBic(bm1.CorrespondentSortCode, bm2.CorrespondentSortCode)) &&
                (IsEqualOrEmpty(bm1.CorrespondentBankAccountNumber, bm2.CorrespondentBankAccountNumber) || SwitchedToIban(bm1.CorrespondentBankAccountNumber, bm2.CorrespondentBankAccountNumber)))
            {
                return true;
            }
            return false;
        }

        private static bool IsEqualOrEmpty(string s1, string s2)
        {
            return s1 == s2 || string.IsNullOrWhiteSpace(s1) || string.IsNullOrWhiteSpace(s2);
        }

        private static bool IsPurposeEqual(BankMovement x, BankMovement y)
        {
            // A blank purpose on either side never blocks a match.
            if (string.IsNullOrWhiteSpace(x.Purpose) || string.IsNullOrWhiteSpace(y.Purpose))
            {
                return true;
            }
            // Spaces, hyphens, dots, colons and the platform NewLine sequence are removed, so
            // "Inv. 12-34" and "Inv1234" compare equal. The containment test also lets a shortened
            // purpose match the full one.
            var purpose1 = x.Purpose
                .Replace(Environment.NewLine, string.Empty)
                .Replace(" ", string.Empty)
                .Replace("-", string.Empty)
                .Replace(".", string.Empty)
                .Replace(":", string.Empty);
            var purpose2 = y.Purpose
                .Replace(Environment.NewLine, string.Empty)
                .Replace(" ", string.Empty)
                .Replace("-", string.Empty)
                .Replace(".", string.Empty)
                .Replace(":", string.Empty);
            return purpose1 == purpose2 || purpose2.Contains(purpose1) || purpose1.Contains(purpose2);
        }

        private static bool SwitchedToBic(string s1, string s2)
        {
            // bicOf2 is looked up from s1 and bicOf1 from s2. A side matches when it is a valid
            // BIC whose first eight characters equal those of the BIC found for the other side's
            // bank code, so any branch suffix is ignored.
            string bicOf2 = GermanBank.GetBicByBankCodeNumber(s1);
            string bicOf1 = GermanBank.GetBicByBankCodeNumber(s2);
            return
                (SepaBIC.IsValid(s1) && bicOf1 != null && bicOf1.LeftMax(8) == s1.LeftMax(8)) ||
                (SepaBIC.IsValid(s2) && bicOf2 != null && bicOf2.LeftMax(8) == s2.LeftMax(8));
        }

        private static bool SwitchedToIban(string s1, string s2)
        {
            // True when one side is a valid IBAN that contains the other, non-IBAN side as a
            // substring, for example an IBAN ending in 0532013000 and the number 532013000.
            return
                (SepaIBAN.IsValid(s1) && !SepaIBAN.IsValid(s2) && s1.Contains(s2)) ||
                (SepaIBAN.IsValid(s2) && !SepaIBAN.IsValid(s1) && s2.Contains(s1));
        }
    }
}
