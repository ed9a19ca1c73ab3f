using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportsLib.Properties;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.ReportExpenditure
{
   /// <summary>
   /// Der Ausgabebericht verwendet diese Klasse als Report-Daten.
   /// </summary>
   /// <remarks>
   /// Report-Datenobjekte enthalten die Summen, die während eines Berichtslaufes auf-
   /// summiert werden. Im Gegensatz dazu muß das, was in einem Bericht dargestellt
   /// werden soll nicht in diesen Daten enthalten sein. Im Gegenteil, in diesen Daten
   /// sollten Referenzen auf die Ausgangsdaten enthalten sein, um auf die dargestell-
   /// ten Daten zugreifen zu können.
   /// </remarks>
   public class ExpenditureGroup 
   {
      /// <summary>
      /// Totals are computed once, on first read, and cached; bookings added to the source sequence
      /// after construction are never counted.
      /// </summary>
      readonly Lazy<decimal> _credit;
      readonly Lazy<decimal> _debit;
      readonly List<ExpenditureAccounting> _groupAccountings;

      public ExpenditureGroup(AccountOption account, IEnumerable<ExpenditureAccounting> groupAccountings, Grouping grouping)
      {
         Condition.ArgumentIsNotNull(account, "account");

         AccountOption = account;
         // The sequence is copied into a list here, so later changes to the caller's sequence do
         // not reach this group.
         _groupAccountings = groupAccountings.ToList();
         Grouping = grouping;
         // The parameterless overloads are bound here; they sum over all bookings of the group
         // regardless of AccountingUnit.
         _credit = new Lazy<decimal>(GetCredit);
         _debit = new Lazy<decimal>(GetDebit);
      }

      public IAccountingUnit AccountingUnit { get; set; }

      public AccountOption AccountOption;

      public decimal Credit
      {
         get
         {
            return _credit.Value;
         }
      }

      public decimal Debit
      {
         get
         {
            return _debit.Value;
         }
      }

      public string Description 
      {
         get
         {
            return AccountOption.Description;
         }
      }

      public Grouping Grouping { get; }

      public string Name
      {
         get
         {
            // A group without an account gets the placeholder name from the resources instead of
            // failing on a null account.
            if(AccountOption.Account == null)
            {
               return Resources.NotNamedName;
            }
            return AccountOption.Account.Name;
         }
      }

      public string Number
      {
         get
         {
            if(AccountOption.Account == null)
            {
               return Resources.NotNamedNumber;
            }
            return AccountOption.Account.Number;
         }
      }

      /// <summary>
      /// Besagt ob diese Gruppe überhaupt Buchungen hat.
      /// </summary>
      /// <remarks>
      /// Wenn eine Buchungsstelleneinschränkung besteht, kann es vorkommen, daß ein AccountOption keine Buchungen in der gewünschten
      /// Buchungsstelle hat. Dies kann schon bei der Berichtsvorbereitung erkannt werden.
      /// </remarks>
      public bool HasAccountings
      {
         get
         {
            // With an accounting unit set, only bookings in that unit count, so a group with
            // bookings may still report none.
            if(AccountingUnit != null)
            {
               return GetGroupAccountings().Any(g => g.Books(AccountingUnit));
            }
            return GetGroupAccountings().Any();
         }
      }

      public List<ExpenditureAccounting> GetGroupAccountings()
      {
         // Each call sorts by accounting date, then by lowest journal number, and returns a new
         // list the caller may change.
         return _groupAccountings.OrderBy(a => a.AccountingCircle.AccountingDate).ThenBy(a => a.AccountingCircle.JournalMin).ToList();
      }

      public List<ExpenditureAccounting> GetGroupAccountings(IMainAccount account)
      {
         // Main accounts are matched with ==, so a booking only belongs here if it holds the same
         // reference, unless the type overloads the operator.
         return _groupAccountings
            .Where(a => a.MainAccount == account)
            .OrderBy(a => a.AccountingCircle.AccountingDate)
            .ThenBy(a => a.AccountingCircle.JournalMin)
            .ToList();
      }

      /// <summary>
      /// Groups come out in the order their main account first appears, not sorted by date.
      /// </summary>
      public IEnumerable<IGrouping<IMainAccount, ExpenditureAccounting>> GetGroupsByMainAccount()
      {
         return _groupAccountings.GroupBy(a => a.MainAccount);
      }

      public decimal GetDebit(IMainAccount account)
      {
         return GetGroupAccountings(account).Sum(a => a.Debit);
      }

      public decimal GetCredit(IMainAccount account)
      {
         return GetGroupAccountings(account).Sum(a => a.Credit);
      }

      decimal GetCredit()
      {
         return GetGroupAccountings().Sum(a => a.Credit);
      }

      decimal GetDebit()
      {
         return GetGroupAccountings().Sum(a => a.Debit);
      }
   }
}
