/*
 * Adds a report entry to the context menu of accounting circles. The entry is offered when some
 * selected circle books a locked account. Running it collects the locked accounts of those
 * circles, removes duplicates, and opens a non-modal form listing each account type as a yellow
 * row above its accounts.
 */
using LanvaVan.Base.Lib;
using LanvaVan.Base.ReportLockedAccounts.Properties;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.MelnoFen.Lib.Attributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanvaVan.Base.ReportLockedAccounts
{
  [ContextFunction(typeof(AccountingCircle),
      Resources = typeof(Resources),
      Caption = nameof(Resources.ContextMenuCaption),
      Category = ContextFunctionCategory.Report,
      CanExecute = nameof(CanExecuteOnAccountingCircle),
      Execute = nameof(ExecuteOnAccountingCircle),
      Rank = "base-70_report_locked_accounts")]
  public class PluginReprotLockedAccountsContextFunctions : global::MelnoFen.Kernel.Classes.Plugin
  {
    public bool CanExecuteOnAccountingCircle(AccountingCircle accountingCircle)
    {
      // A single circle is wrapped in an array so both overloads share one rule.
      return CanExecuteOnAccountingCircle(new AccountingCircle[] { accountingCircle });
    }

    public bool CanExecuteOnAccountingCircle(IEnumerable<AccountingCircle> accountingCircles)
    {
      // The mandatory client check runs only after some circle is found to book a locked account.
      // Distinct merges circles that share a client.
      if (accountingCircles.Any(c => c.BooksAnyLockedAccount))
      {
        return accountingCircles.Select(c => c.MandatoryClient).Distinct().IsSingle();
      }
      return false;
    }

    public void ExecuteOnAccountingCircle(IEnumerable<AccountingCircle> accountingCircles)
    {
      // Distinct keeps an account reached through several circles from being listed twice.
      Execute(accountingCircles.Where(c => c.BooksAnyLockedAccount).SelectMany(c => c.GetLockedAccounts()).Distinct().ToArray());
    }

    private static void Execute(IAccount[] accounts)
    {
      // An empty selection opens no form.
      if (accounts.None())
      {
        return;
      }

      List<INumberNameDescriptionObject> toReport = new List<INumberNameDescriptionObject>();

      // Ordering by degree and then type keeps accounts of one type together, so each type row
      // lands just before that type's first account. For example, A1 and A2 of type T1 and B1 of
      // type T2 give the rows T1, A1, A2, T2, B1.
      foreach (var account in accounts.OrderBy(a => a.Degree)
        .ThenBy(a => a.Type)
        .ThenByNumber())
      {
        if (!toReport.Contains(account.Type))
        {
          toReport.Add(account.Type);
        }
        toReport.Add(account);
      }
      Report(toReport.ToArray());
    }

    private static void Report(INumberNameDescriptionObject[] toReport)
    {
      FormReportNumberNameDescriptionObjects f = new FormReportNumberNameDescriptionObjects();
      f.Text = Resources.Caption;
      f.Details = "Auswertung für Buchungskreise";
      f.AllowExport = false;
      f.AllowPrint = false;
      f.AllowSort = false;
      f.Add(toReport);
      // Only the type entries are coloured. OfType picks them out of the mixed array.
      f.SetBackColor(toReport.OfType<IAccountType>(), Color.Yellow);
      f.Show();
    }
  }
}
