/*
 * Extensions that read the journal numbers of the rows behind a set of row accounts; both cast
 * each row to AccountingCircleRow.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    public static class AccountingRowAccountExtension
    {
        /// <summary> Die verschiedenen Journalnummern der Zeilen, etwa "12, 13". </summary>
        public static string Journal(this IEnumerable<AccountingRowAccount> rowAccounts)
        {
            return string.Join(", ", rowAccounts.Select(r => ((AccountingCircleRow)r.AccountingRow).Journal).Where(j => j.HasValue).Distinct().OrderBy(j => j));
        }

        public static int? JournalMin(this IEnumerable<AccountingRowAccount> rowAccounts)
        {
            // Min on int? skips rows without a journal number and yields null when none has one or
            // the sequence is empty.
            return rowAccounts.Select(r => ((AccountingCircleRow)r.AccountingRow).Journal).Min();
        }
    }
}
