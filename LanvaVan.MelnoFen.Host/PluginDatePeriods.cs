/*
 * Yields six named periods computed from today's date: the current and previous month, quarter and
 * year. Because the method is an iterator, the date is read anew on each enumeration.
 */
using System;
using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die vorgegebenen Zeiträume: Monat, Quartal und Jahr, jeweils aktuell und davor. </summary>
    public class PluginDatePeriods : Plugin, IPluginDatePeriods
    {
        public IEnumerable<DatePeriod> GetDatePeriods()
        {
            var today = DateTime.Today;
            var month = Util.GetMonth(today);
            var previousMonth = Util.GetMonth(today.AddMonths(-1));
            var previousQuarter = DatePeriod.GetPreviousQuarter(today);
            // The current quarter starts three months after the previous quarter's begin. For
            // example, if that begin is 1 January, the current quarter runs from 1 April to 30
            // June.
            var quarterBegin = previousQuarter.Begin.AddMonths(3);
            var yearBegin = new DateTime(today.Year, 1, 1);

            yield return new DatePeriod("Aktueller Monat", month.Begin, month.End);
            yield return new DatePeriod("Vormonat", previousMonth.Begin, previousMonth.End);
            yield return new DatePeriod("Aktuelles Quartal", quarterBegin, quarterBegin.AddMonths(3).AddDays(-1));
            yield return previousQuarter;
            yield return new DatePeriod("Aktuelles Jahr", yearBegin, yearBegin.AddYears(1).AddDays(-1));
            // The previous year ends on the day before the current year's begin, which is 31
            // December.
            yield return new DatePeriod("Vorjahr", yearBegin.AddYears(-1), yearBegin.AddDays(-1));
        }
    }
}
