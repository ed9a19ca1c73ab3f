/*
 * Represents one open item with the row accounts posted to it, summing debit and credit once at
 * construction and treating the item as clear when both sums are equal.
 */
namespace LanvaVan.Base.ReportExpenditure
{
   using System.Linq;
   using MelnoFen.Lib;
   using System.Collections.Generic;
   using LanvaVan.Base.Lib;

   public class ExpenditureOpenItem
   {
      private readonly System.DateTime _clearingDate;
      private readonly List<AccountingRowAccount> _rowAccounts = new List<AccountingRowAccount>();

      public ExpenditureOpenItem(
         IOpenItemAccount openItem,
         IEnumerable<AccountingRowAccount> rowAccounts,
         System.DateTime clearingDate)
      {
         Condition.ArgumentIsNotNull(openItem, nameof(openItem));
         Condition.ArgumentIsNotNull(rowAccounts, nameof(rowAccounts));

         OpenItem = openItem;

         _rowAccounts.AddRange(rowAccounts);

         Debit = GetDebit();
         Credit = GetCredit();
         _clearingDate = clearingDate;
      }

      /// <summary>
      /// The supplied clearing date is exposed only while the item balances, e.g. debit 100 and
      /// credit 100 give the date, debit 100 and credit 60 give null.
      /// </summary>
      public System.DateTime? ClearingDate => IsClear
                                                  ? (System.DateTime?)_clearingDate
                                                  : null;

      public decimal Credit { get; }

      public decimal Debit { get; }

      public bool IsClear => Debit == Credit;

      public IOpenItemAccount OpenItem { get; }

      /// <summary>
      /// Sorts by the accounting date of each row's circle, then by journal; every row's
      /// AccountingRow must be an AccountingCircleRow or the cast throws.
      /// </summary>
      public IEnumerable<AccountingRowAccount> GetDisplayRowAccounts() =>
         _rowAccounts
            .OrderBy(a => GetAccountingCircleRow(a).AccountingCircle.AccountingDate)
            .ThenBy(a => GetAccountingCircleRow(a).Journal)
            .AsEnumerable();

      private static AccountingCircleRow GetAccountingCircleRow(AccountingRowAccount rowAccount) => (AccountingCircleRow)rowAccount.AccountingRow;

      private decimal GetCredit() => _rowAccounts.Where(r => r.Side == AccountingSide.Credit).Sum(r => r.Amount);

      private decimal GetDebit() => _rowAccounts.Where(r => r.Side == AccountingSide.Debit).Sum(r => r.Amount);
   }
}
