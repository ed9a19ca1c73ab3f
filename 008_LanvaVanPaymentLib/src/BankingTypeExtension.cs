/*
 * Maps a BankingType to concrete banking accounts and transfer protocols, and answers type
 * questions. Create accepts only Dta and FinTs; every other type, Ebics included, throws
 * NotImplementedException. The FinTs branches cast the contact to BankingContactFinTs, so any
 * other non-null contact type fails with InvalidCastException.
 */
using System;

namespace LanvaVan.Payment.Lib
{
    public static class BankingTypeExtension
    {
        public static BankingAccount Create(this BankingType type, LanvaVan.Base.Lib.IMainAccount account, bool persistent, bool isDefault, IBankingContact contact, string data)
        {
            if (!type.IsSupported())
                throw new NotImplementedException(type.ToString());
            // The Dta account takes no contact, so contact may be anything for this type.
            if (type.IsDta())
                return new BankingAccountDta(account, persistent, isDefault, data);
            if (type.IsFinTs())
                return new BankingAccountFinTs(account, persistent, isDefault, (BankingContactFinTs)contact, data);
            return null;
        }
        public static TransferProtocol Create(this BankingType type, string transferInformation, string fileInformation, string hash, BankingAccount bankingAccount, IBankingContact bankingContact)
        {
            if (!type.IsSupported())
                throw new NotImplementedException(type.ToString());
            // Dta protocols keep file information and a hash, while FinTs protocols keep the
            // contact instead.
            if (type.IsDta())
                return new TransferProtocol(transferInformation, fileInformation, hash, bankingAccount);
            if (type.IsFinTs())
                return new TransferProtocol(transferInformation, bankingAccount, (BankingContactFinTs)bankingContact);
            return null;
        }


        public static bool IsDta(this BankingType bankingType)
        {
            return bankingType == BankingType.Dta;
        }
        /// <summary>
        /// This overload ignores bankingType and tests only the runtime type of bankingAccount, so
        /// a null account gives false.
        /// </summary>
        public static bool IsDta(this BankingType bankingType, BankingAccount bankingAccount)
        {
            return bankingAccount is BankingAccountDta;
        }
        public static bool IsFinTs(this BankingType bankingType)
        {
            return bankingType == BankingType.FinTs;
        }
        public static bool IsFinTs(this BankingType bankingType, BankingAccount bankingAccount)
        {
            return bankingAccount is BankingAccountFinTs;
        }
        public static bool IsEbics(this BankingType bankingType)
        {
            return bankingType == BankingType.Ebics;
        }
        /// <summary>
        /// Decides what both Create methods accept: Ebics has a test here but is not included.
        /// </summary>
        public static bool IsSupported(this BankingType bankingType)
        {
            return bankingType.IsDta() || bankingType.IsFinTs();
        }
    }
}
