using System.Linq;

namespace LanvaVan.Payment.Lib
{
    public sealed partial class AccountEvidence
    {
        /// <summary>
        /// A movement whose counterparty matches one of the contact's bank contacts (classic or
        /// SEPA) gives the bank hint. Without a contact or bank contacts there is nothing to compare,
        /// which gives the small no-bank-accounts hint instead.
        /// </summary>
        private void ExamineBankAccounts()
        {
            var bankContacts = _contact?.BankContacts?.ToList();

            HintNoBankAccountsToMatch = bankContacts == null || bankContacts.Count == 0;
            HintBankContactFound = !HintNoBankAccountsToMatch && bankContacts.Any(Movement.MatchBank);
        }
    }
}
