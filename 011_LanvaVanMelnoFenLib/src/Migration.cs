/*
 * Holds one migration step: its date, sequence number, script, target solution and flags. The step
 * can be ordered against another and matched against one. Ordering compares the full timestamp and
 * then the number. Matching ignores letter case in the solution and the time of day.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
    public class Migration
    {
        public DateTime Date;

        public int Number = 1;

        public bool Save = true;

        public string Script;

        public string Solution;

        public bool IntermediateCanAccept;

        /// <summary>
        /// Example: two steps on the same timestamp, numbered 2 and 1. The one numbered 2 is newer.
        /// </summary>
        public bool IsNewerThan(Migration migration)
        {
            return (Date > migration.Date) || ((Date == migration.Date) && (Number > migration.Number));
        }

        public bool Match(string solution)
        {
            return (solution.ToLower() == Solution.ToLower());
        }

        public bool Match(string solution, DateTime date, int number)
        {
            return (this.Match(solution) && (date.Date == Date.Date) && (number == Number));
        }

        public bool Match(Migration migration)
        {
            return (this.Match(migration.Solution, migration.Date, migration.Number));
        }
    }
}
