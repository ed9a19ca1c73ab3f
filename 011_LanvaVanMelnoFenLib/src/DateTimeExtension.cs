using System;

namespace LanvaVan.MelnoFen.Lib
{
    // enhance DateTime

    /// <summary>
    /// Extension for <see cref="DateTime"/>
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// Method to return the first day (01) of the month specified in this <paramref name="date"/>.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> instance containing the month to retrieve the first day of.</param>
        /// <returns>A <see cref="DateTime"/> for the first day of <paramref name="date"/> month.</returns>
        public static DateTime FirstDayOfMonth(this DateTime date)
        {
            // The result is midnight of day 1, so the time of day is dropped.
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Method to return the first day of the year specified in this <paramref name="date"/>.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> instance containing the year to retrieve the first day of.</param>
        /// <returns>A <see cref="DateTime"/> for the first day of <paramref name="date"/> year.</returns>
        public static DateTime FirstDayOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        /// <summary>
        /// Returns if <see cref="DateTime"/> will be between parameter <paramref name="min"/> and <paramref name="max"/>
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static bool IsBetween(this DateTime dateTime, DateTime? min, DateTime? max)
        {
            // A null bound leaves that side open. Both bounds are inclusive, so a value equal to
            // min or max counts as between.
            if (min != null && !(dateTime >= min))
            {
                return false;
            }

            if (max != null)
            {
                return dateTime <= max;
            }

            return true;
        }

        /// <summary>
        /// Method to check if this <paramref name="date"/> is the last day of its month.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> instance to check.</param>
        /// <returns>True if <paramref name="date"/> is the last day of it's month.</returns>
        public static bool IsLastDayOfMonth(this DateTime date)
        {
            // Only the date parts are compared, so any time of day on the last day returns true.
            return date.Date == LastDayOfMonth(date).Date;
        }

        /// <summary>
        /// Method to return the last day of the month specified in this <paramref name="date"/>.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> instance containing the month to retrieve the last day of.</param>
        /// <returns>A <see cref="DateTime"/> for the last day of <paramref name="date"/> month.</returns>
        public static DateTime LastDayOfMonth(this DateTime date)
        {
            // Starting from day 1 avoids the clamping AddMonths does on days 29 to 31. A
            // mid-February date in a leap year goes to 1 Feb, then 1 Mar, then back one day to 29
            // Feb. The time of day is dropped.
            var ret = date.FirstDayOfMonth();
            // In December this rolls into January of the next year. For the last month of
            // DateTime.MaxValue's year it leaves the DateTime range and throws.
            ret = ret.AddMonths(1);
            return ret.AddDays(-1);
        }

        /// <summary>
        /// Method to return the last day of the month specified in this <paramref name="date"/>.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> instance containing the next month to retrieve the last day of.</param>
        /// <returns>A <see cref="DateTime"/> for the last day of next <paramref name="date"/> month.</returns>
        public static DateTime LastDayOfNextMonth(this DateTime date)
        {
            // AddMonths may clamp the day, for example 31 Jan becomes 28 or 29 Feb. Only the month
            // is used afterwards, so the clamping has no effect.
            return LastDayOfMonth(date.AddMonths(1));
        }

        /// <summary>
        /// Method to return the last day of this <paramref name="date"/> year.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> instance.</param>
        /// <returns>A <see cref="DateTime"/> for the last day of <paramref name="date"/> date's year.</returns>
        public static DateTime LastDayOfYear(this DateTime date)
        {
            // Taking 1 January of the next year and stepping back one day gives 31 December at
            // midnight. For year 9999 the constructor throws.
            var ret = new DateTime(date.Year + 1, 1, 1);
            return ret.AddDays(-1);
        }

        /// <summary>
        /// Method to limit this <see cref="DateTime"/> to the upper bound <paramref name="max"/>.
        /// </summary>
        /// <param name="dateTime">The first <see cref="DateTime"/>.</param>
        /// <param name="max">The upper bound <see cref="DateTime"/>.</param>
        /// <returns><paramref name="max"/> if <paramref name="dateTime"/> is later; otherwise <paramref name="dateTime"/>.</returns>
        public static DateTime Maximal(this DateTime dateTime, DateTime max)
        {
            // Clamps from above. An equal value is returned unchanged.
            return dateTime > max ? max : dateTime;
        }

        /// <summary>
        /// Method to limit this <see cref="DateTime"/> to the lower bound <paramref name="min"/>.
        /// </summary>
        /// <param name="dateTime">The first <see cref="DateTime"/>.</param>
        /// <param name="min">The lower bound <see cref="DateTime"/>.</param>
        /// <returns><paramref name="min"/> if <paramref name="dateTime"/> is earlier; otherwise <paramref name="dateTime"/>.</returns>
        public static DateTime Minimal(this DateTime dateTime, DateTime min)
        {
            // Clamps from below. An equal value is returned unchanged.
            return dateTime < min ? min : dateTime;
        }

        /// <summary>
        /// Method to get the <see cref="DateTime"/> which is a workingday.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> instance to check.</param>
        /// <returns>A <see cref="DateTime"/> for the first workingday from that <paramref name="date"/>.</returns>
        public static DateTime ToWorkingDay(this DateTime date)
        {
            // Only weekends are skipped; holidays are not considered. Saturday and Sunday both
            // move forward to Monday, and the time of day is kept.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return date.AddDays(1);
                case DayOfWeek.Saturday:
                    return date.AddDays(2);
                default:
                    return date;
            }
        }

        /// <summary>
        /// Method to get the <see cref="string"/> of this <see cref="DateTime"/>'s <see cref="DateTime.Month"/> property.
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> whose <see cref="DateTime.Month"/> property should be converted to <see cref="string"/>.</param>
        /// <returns>The <see cref="string"/> for this <see cref="DateTime"/>'s <see cref="DateTime.Month"/> property</returns>
        public static string ToMonthString(this DateTime date)
        {
            // The month names come from the resources, so they follow the resource culture. The
            // default branch cannot be reached because Month is always 1 to 12.
            switch (date.Month)
            {
                case 1:
                    return Properties.Resources.MonthJanuary;

                case 2:
                    return Properties.Resources.MonthFebruary;

                case 3:
                    return Properties.Resources.MonthMarch;

                case 4:
                    return Properties.Resources.MonthApril;

                case 5:
                    return Properties.Resources.MonthMay;

                case 6:
                    return Properties.Resources.MonthJune;

                case 7:
                    return Properties.Resources.MonthJuly;

                case 8:
                    return Properties.Resources.MonthAugust;

                case 9:
                    return Properties.Resources.MonthSeptember;

                case 10:
                    return Properties.Resources.MonthOctober;

                case 11:
                    return Properties.Resources.MonthNovember;

                case 12:
                    return Properties.Resources.MonthDecember;

                default:
                    return String.Empty;
            }
        }

        #region AddWorkingDays

        /// <summary>
        /// Method to get a <see cref="DateTime"/>, which is in (<paramref name="workingDays"/> * working days) from <paramref name="date"/>
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> where the working days will be added.</param>
        /// <param name="workingDays">The amount of working days which will be added to <paramref name="date"/>.</param>
        /// <remarks>
        /// For example: <code>DateTime result = DateTime.Now.AddWorkingDays(5);</code>
        /// </remarks>
        /// <returns>A <see cref="DateTime"/> which is in <paramref name="workingDays"/> (working days) from <paramref name="date"/>.</returns>
        public static DateTime AddWorkingDays(this DateTime date, int workingDays)
        {
            // The condition passed here is workingDays > 0, so zero and negative counts fall
            // outside the intended range.
            Condition.ArgumentIsInRangeIf(workingDays, workingDays > 0, "workingDays");

            // ReSharper disable RedundantAssignment
            // set date to the next workingday if it's weekend
            date = date.ToWorkingDay();

            // Each step moves one calendar day and then skips any weekend. Friday plus 1 gives
            // Saturday, which becomes Monday. Saturday plus 1 is first normalised to Monday and
            // then becomes Tuesday.
            for (var i = 0; i < workingDays; i++)
            {
                date = date.AddDays(1).ToWorkingDay();
            }

            return date;
            // ReSharper restore RedundantAssignment
        }

        #endregion

        #region NumberOfMonth

        /// <summary>
        /// Gets the number of month between to <see cref="DateTime"/>'s
        /// </summary>
        /// <param name="date">The <see cref="DateTime"/> with the earlier date</param>
        /// <param name="end">The <see cref="DateTime"/> with the later date</param>
        /// <returns>The number of month between the two <see cref="DateTime"/>'s</returns>
        public static int NumberOfMonth(this DateTime date, DateTime end)
        {
            if (date > end)
            {
                return 0;
            }

            // Both end months are counted. The same month gives 1, and January to March gives 3.
            // Because date is not after end here, the inner sum is zero or negative, and Abs turns
            // it positive.
            return Math.Abs((12 * (date.Year - end.Year)) + (date.Month - end.Month)) + 1;
        }
        #endregion

        /// <summary>
        /// The minimum and maximum dates get symbolic markers instead of a date. Every other date
        /// uses the current culture's short date pattern, so the text varies with locale.
        /// </summary>
        public static string ToMelnoFenDateString(this DateTime dateTime)
        {
            if (dateTime.Date == DateTime.MinValue.Date)
                return "Α";

            if (dateTime.Date == DateTime.MaxValue.Date)
                return "Ω";

            return dateTime.ToShortDateString();
        }

        public static Boolean IsCleanDate(this DateTime dateTime)
        {
            // True only when the time of day is exactly midnight, down to the tick.
            return dateTime.Date == dateTime;
        }
    }
}
