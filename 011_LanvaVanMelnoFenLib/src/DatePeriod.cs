/*
 * A named date range; ToString gives only the name.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Ein benannter Zeitraum von Begin bis End. </summary>
    public class DatePeriod
    {
        public DatePeriod(string name, DateTime begin, DateTime end)
        {
            Name = name;
            Begin = begin;
            End = end;
        }

        public string Name { get; }

        public DateTime Begin { get; }

        public DateTime End { get; }

        /// <summary> Das Kalenderquartal vor dem Quartal des Datums. </summary>
        public static DatePeriod GetPreviousQuarter(DateTime date)
        {
            // Rounds the month down to its quarter's first month, then steps back three months.
            // Month 5 gives 4, so the period runs from January 1 to March 31; month 2 gives
            // October to December of the previous year.
            var begin = new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1).AddMonths(-3);
            return new DatePeriod("Vorquartal", begin, begin.AddMonths(3).AddDays(-1));
        }

        public string ToShortString()
        {
            return Begin.ToShortDateString() + " - " + End.ToShortDateString();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
