/*
 * Aggregates row accounts on one main account and side, plus their open items, into a single
 * expenditure report line. Most values are recomputed on each read from the row list. Only
 * ClearingDate is fixed at construction, derived from the open items. The contra account and type
 * properties reduce to one value or to the marker "DIV".
 */
namespace LanvaVan.Base.ReportExpenditure
{
   using System.Linq;
   using MelnoFen.Lib;
   using System.Collections.Generic;
   using LanvaVan.Base.Lib;

   public class ExpenditureAccounting
   {
      private readonly List<ExpenditureOpenItem> _openItems = new List<ExpenditureOpenItem>();
      private readonly List<AccountingRowAccount> _rowAccounts = new List<AccountingRowAccount>();

      public ExpenditureAccounting(
         IEnumerable<AccountingRowAccount> rowAccounts,
         IEnumerable<ExpenditureOpenItem> openItems)
      {
         // At least one row account is required, because Side, MainAccount and Text each reduce
         // all rows to a single value; the open item list may be empty.
         Condition.ArgumentIsNotNull(rowAccounts, nameof(rowAccounts));
         Condition.ArgumentIs(rowAccounts, rs => rs.Any(), nameof(rowAccounts), $"! {nameof(rowAccounts)}.Any()");
         Condition.ArgumentIsNotNull(openItems, nameof(openItems));

         _rowAccounts.AddRange(rowAccounts);
         _openItems.AddRange(openItems);
         // Must come after both lists are filled, since GetClearingDate reads the open items and,
         // when there are none, the accounting circle of the rows.
         ClearingDate = GetClearingDate();
      }

      public AccountingCircle AccountingCircle =>
         GetAccountingRows().Select(r => r.AccountingCircle).Distinct().SingleOrDefault();

      public decimal Amount => GetAccountingRows().Sum(r => r.Amount);

      public System.DateTime? ClearingDate { get; }

      public string ContraAccountName
      {
         get
         {
            var accounts = GetContraAccounts().ToList();

            // A single distinct contra account yields its own name; two or more yield "DIV", e.g.
            // rows against accounts 4000 and 4100 give "DIV".
            return accounts.Count <= 1
               ? accounts.Single().Name
               : "DIV";
         }
      }

      public string ContraAccountNumber
      {
         get
         {
            var accounts = GetContraAccounts().ToList();

            return accounts.Count <= 1
               ? accounts.Single().Number
               : "DIV";
         }
      }

      public string ContraAccountTypeDescription
      {
         get
         {
            // Types are taken from the distinct contra accounts and deduplicated again, so two
            // contra accounts of the same type still give that type's description.
            var accountTypes = GetContraAccountTypes().ToList();

            return accountTypes.Count <= 1
               ? accountTypes.Single().Description
               : "DIV";
         }
      }

      public string ContraAccountTypeName
      {
         get
         {
            var accountTypes = GetContraAccountTypes().ToList();

            return accountTypes.Count <= 1
               ? accountTypes.Single().Name
               : "DIV";
         }
      }

      public string ContraAccountTypeNumber
      {
         get
         {
            var accountTypes = GetContraAccountTypes().ToList();

            return accountTypes.Count <= 1
               ? accountTypes.Single().Number
               : "DIV";
         }
      }

      /// <summary>
      /// Side must be one distinct value across all rows or Single throws; the whole Amount lands
      /// in that column, e.g. credit side with 120 gives Credit 120 and Debit 0.
      /// </summary>
      public decimal Credit => Side == AccountingSide.Credit
                                  ? Amount
                                  : decimal.Zero;

      public decimal Debit => Side == AccountingSide.Debit
                                 ? Amount
                                 : decimal.Zero;

      public bool IsClear => _openItems.All(o => o.IsClear);

      /// <summary>
      /// Collects the distinct circles of each open item's rows on this line's side, then flattens
      /// them; deduplication is per item, so one circle reached through two items appears twice
      /// before AreMultiple is applied.
      /// </summary>
      public bool IsInconclusive =>
         _openItems
            .SelectMany(o => o.GetDisplayRowAccounts()
                              .Where(r => r.Side == Side)
                              .Select(r => r.AccountingRow)
                              .Cast<AccountingCircleRow>()
                              .Select(r => r.AccountingCircle)
                              .Distinct())
            .AreMultiple();

      public string Journal => _rowAccounts.Journal();
      public int? JournalMin => _rowAccounts.JournalMin();

      public IMainAccount MainAccount => _rowAccounts.Select(r => r.MainAccount).Distinct().Single();

      public AccountingSide Side => _rowAccounts.Select(r => r.Side).Distinct().Single();

      /// <summary>
      /// Distinct texts joined in row order, e.g. texts A, B, A give "A, B".
      /// </summary>
      public string Text => GetRowAccounts().Select(a => a.Text).Distinct().Aggregate((a, t) => a + ", " + t);

      public IEnumerable<IMainAccount> GetContraAccounts() => _rowAccounts.Select(r => r.ContraAccount).Distinct();

      public bool Books(IAccountingUnit accountingUnit)
      {
         Condition.ArgumentIsNotNull(accountingUnit, nameof(accountingUnit));

         return GetAccountingRows().Any(r => r.Books(accountingUnit));
      }

      public IEnumerable<ExpenditureOpenItem> GetOpenItems() => _openItems;

      public IEnumerable<AccountingRowAccount> GetRowAccounts() => _rowAccounts.AsEnumerable();

      public bool VisibleCompensation(
         CompensationVisibility compensationVisibility,
         System.DateTime reportBegin,
         System.DateTime reportEnd) =>
         compensationVisibility.VisibleCompensation(this, reportBegin, reportEnd);

      private IEnumerable<AccountingCircleRow> GetAccountingRows() =>
         GetRowAccounts().Select(r => r.AccountingRow).Cast<AccountingCircleRow>();

      private System.DateTime? GetClearingDate()
      {
         // Without open items the line counts as cleared on the accounting date of its circle.
         if (_openItems.None())
            return AccountingCircle.AccountingDate;

         // One unbalanced open item leaves the whole line uncleared.
         if (!IsClear)
            return null;

         // Every item is clear here, so each ClearingDate has a value; the latest wins, e.g. days
         // 3 and 10 give day 10.
         return _openItems
            .Select(op => op.ClearingDate.GetValueOrDefault())
            .Max();
      }

      private IEnumerable<IMainAccountType> GetContraAccountTypes() => GetContraAccounts().Select(a => a.Type).Distinct().Cast<IMainAccountType>();
   }
}
