/*
 * Decides whether a compensation entry belongs in a report from a CompensationVisibility flag set,
 * the entry's clearing date relative to the report period, and any account tagged as booking an
 * explicit accounting year. VisibleCompensation builds a '#'-joined token of the period's
 * two-digit years once and passes it to the year checks. Contains and Set read and change single
 * flags.
 */
using System;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.ReportExpenditure
{
public static class CompensationVisibilityExtension
{
    public static bool Contains(this CompensationVisibility source, CompensationVisibility flag)
    {
        return (source & flag) == flag;
    }

    public static CompensationVisibility Set(this CompensationVisibility source, CompensationVisibility flag, bool value)
    {
        // Set flips the flag with XOR only when its current state differs from the requested
        // value; otherwise source is returned unchanged.
        if (source.Contains(flag) && !value || !source.Contains(flag) && value)
        {
            return source ^ flag;
        }

        return source;
    }

    public static bool VisibleCompensation(this CompensationVisibility compensationVisibility,
        ExpenditureAccounting expenditureAccounting, DateTime reportBegin, DateTime reportEnd)
    {
        // An entry with no clearing date is decided by NotCleared alone, and the period flags are
        // not consulted.
        if (expenditureAccounting.ClearingDate is null)
        {
            return compensationVisibility.Contains(CompensationVisibility.NotCleared);
        }

        var y = GetPeriodToYears(reportBegin, reportEnd);

        if (compensationVisibility.Contains(CompensationVisibility.ClearedInPeriod))
        {
            // A clearing date inside the period is enough only when IsSingle accepts no tagged
            // account type; otherwise the year check below decides, whatever the clearing date.
            if (IsClearingDateInReportPeriod(expenditureAccounting, reportBegin, reportEnd) &&
                (!AccountingContainsExplicitAccountTypeAccountingYear(expenditureAccounting)))
            {
                return true;
            }

            if (BooksExplicitAccountingYear(expenditureAccounting, y))
            {
                return true;
            }
        }

        // Entries cleared outside the period are shown unless their tagged account already matches
        // a year of the period.
        if (compensationVisibility.Contains(CompensationVisibility.ClearedOffPeriod) &&
            IsClearingDateOffPeriod(expenditureAccounting, reportBegin, reportEnd) &&
            !BooksExplicitAccountingYear(expenditureAccounting, y))
        {
            return true;
        }

        return false;
    }

    private static string GetPeriodToYears(DateTime begin, DateTime end)
    {
        // Example: begin 2019-03-01 and end 2021-02-28 give "19", then "#20" and "#21", so the
        // token is "19#20#21".
        var years = begin.Year.ToString().Substring(2, 2);
        if (begin.Year != end.Year)
        {
            for (var i = 1; i <= end.Year - begin.Year; i++)
            {
                years += '#' + begin.AddYears(i).Year.ToString().Substring(2, 2);
            }
        }

        return years;
    }

    private static bool AccountingContainsExplicitAccountTypeAccountingYear(ExpenditureAccounting expenditureAccounting)
    {
        return expenditureAccounting.AccountingCircle.GetAccountingRowAccounts(expenditureAccounting.Side)
            .Select(ra => ra.Account.Type)
            .Where(at => at.HasTag("Buchungsjahr explizit"))
            .Distinct()
            .IsSingle();
    }

    private static bool BooksExplicitAccountingYear(ExpenditureAccounting expenditureAccounting, string yearToken)
    {
        if (!AccountingContainsExplicitAccountTypeAccountingYear(expenditureAccounting))
        {
            return false;
        }

        IAccount acc = null;
        try
        {
            // The first tagged row account is used; an exception is written to the console and
            // leaves acc null, so the result is false.
            acc = expenditureAccounting.AccountingCircle.GetAccountingRowAccounts(expenditureAccounting.Side)
                .FirstOrDefault(ra => ra.Account.Type.HasTag("Buchungsjahr explizit"))?.Account;
        }
        catch (Exception e)
        {
           Console.WriteLine(e);
        }
        
        return acc != null && BooksExplicitAccountingYear(acc, yearToken);
    }

    private static bool BooksExplicitAccountingYear(IAccount account, string yearToken)
    {
        // Plain substring matching: the year "20" matches any account number or name containing
        // "20", such as "4200".
        return yearToken.Split('#')
            .Any(year => account.Number.Contains(year) || account.Name.Contains(year));
    }

    private static bool IsClearingDateInReportPeriod(ExpenditureAccounting expenditureAccounting, DateTime begin,
        DateTime end)
    {
        if (expenditureAccounting.ClearingDate is null)
        {
            return false;
        }

        // Both bounds are inclusive and compare the full DateTime, including the time of day.
        return expenditureAccounting.ClearingDate.Value >= begin &&
               expenditureAccounting.ClearingDate.Value <= end;
    }


    private static bool IsClearingDateOffPeriod(ExpenditureAccounting expenditureAccounting, DateTime begin,
        DateTime end)
    {
        if (expenditureAccounting.ClearingDate is null)
        {
            return false;
        }

        return expenditureAccounting.ClearingDate.Value < begin ||
               expenditureAccounting.ClearingDate.Value > end;
    }
}
}
