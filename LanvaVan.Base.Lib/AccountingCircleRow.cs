/*
 * Represents one circle row: an amount, its accounting unit with the amount in that unit, and the
 * accounts of both sides. The accounts are kept as AccountingRowAccount entries tagged with their
 * side; the public Add wraps plain accounts, the internal one takes ready entries, and the
 * validator counts main accounts per side through the side overload.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Zeile eines Buchungskreises: ein Betrag mit einem Kontensatz je Seite. </summary>
    public class AccountingCircleRow : AccountingRow
    {
        /// <summary>
        /// One list for both sides, in the order entries were added.
        /// </summary>
        private readonly List<AccountingRowAccount> _accounts = new List<AccountingRowAccount>();

        public AccountingCircleRow(AccountingCircle circle, decimal amount, IAccountingUnit accountingUnit, decimal amountAccountingUnit)
        {
            AccountingCircle = circle;
            Amount = amount;
            AccountingUnit = accountingUnit;
            AmountAccountingUnit = amountAccountingUnit;
        }

        public AccountingCircle AccountingCircle { get; }

        public decimal Amount { get; }

        public IAccountingUnit AccountingUnit { get; }

        public decimal AmountAccountingUnit { get; }

        /// <summary> Die Journalnummer, sobald die Zeile gebucht ist. </summary>
        public int? Journal { get; internal set; }

        /// <summary>
        /// Follows the owning circle, so a row counts as cancellation when its circle cancels or
        /// was canceled.
        /// </summary>
        public bool IsCancelation => AccountingCircle.IsCancelation;

        /// <summary> Fügt dem Kontensatz der Seite Konten hinzu. </summary>
        public void Add(AccountingSide side, params IAccount[] accounts)
        {
            Condition.ArgumentsAreNotNull(accounts, nameof(accounts));
            foreach (var account in accounts)
            {
                // Adding the same account twice creates two entries, which raises the main-account
                // count the validator checks.
                _accounts.Add(new AccountingRowAccount(this, side, account));
            }
        }

        public bool Books(IAccountingUnit accountingUnit)
        {
            // Compares with == on the interface type, which is reference equality.
            return AccountingUnit == accountingUnit;
        }

        public IEnumerable<AccountingRowAccount> GetAccountingRowAccounts(AccountingSide side)
        {
            // Returns a lazy filter over the live list, so entries added later appear on
            // enumeration; the internal overload below returns a copy instead.
            return _accounts.Where(a => a.Side == side);
        }

        internal IEnumerable<AccountingRowAccount> GetAccountingRowAccounts()
        {
            return _accounts.ToList();
        }

        internal void Add(AccountingRowAccount rowAccount)
        {
            _accounts.Add(rowAccount);
        }
    }
}
