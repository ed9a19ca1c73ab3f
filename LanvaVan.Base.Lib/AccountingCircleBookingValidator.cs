/*
 * Checks circles before booking and collects every reason per circle in a result instead of
 * stopping at the first: an empty circle, each row side whose main-account count is not exactly
 * one, and each distinct booked account that is deleted or locked. A locked account passes only
 * when both canUnlock and bookLocked are true; a deleted one never passes.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Prüft, ob Kreise gebucht werden dürfen: jede Zeile hat auf beiden Seiten genau ein
    /// Hauptkonto, und gelöschte oder gesperrte Konten werden nur gebucht, wenn das Buchen
    /// gesperrter Konten erlaubt ist und die Prüfung entsperren darf.
    /// </summary>
    public class AccountingCircleBookingValidator
    {
        private readonly bool _canUnlock;
        private readonly bool _bookLocked;

        public AccountingCircleBookingValidator(bool canUnlock, bool bookLocked)
        {
            _canUnlock = canUnlock;
            _bookLocked = bookLocked;
        }

        public AccountingCircleBookingValidatorResult Validate(List<AccountingCircle> circles)
        {
            var result = new AccountingCircleBookingValidatorResult();
            foreach (var circle in circles)
            {
                // An empty circle is reported, and the following loops then add nothing for it.
                if (!circle.Rows.Any())
                {
                    result.Add(circle, "Der Buchungskreis hat keine Zeilen.");
                }

                foreach (var row in circle.Rows)
                {
                    foreach (var side in new[] { AccountingSide.Debit, AccountingSide.Credit })
                    {
                        // Zero or two main accounts on one side both fail, and one row can report
                        // both sides; example: debit with one main account plus an open item
                        // passes, credit with only an open item fails.
                        if (row.GetAccountingRowAccounts(side).Count(r => r.Account is IMainAccount) != 1)
                        {
                            result.Add(circle, $"Die Zeile über {row.Amount:N2} hat im {(side == AccountingSide.Debit ? "Soll" : "Haben")} nicht genau ein Hauptkonto.");
                        }
                    }
                }

                // Distinct makes an account used on several rows or sides produce at most one
                // message per circle.
                foreach (var account in circle.GetAccountingRowAccounts().Select(r => r.Account).Distinct())
                {
                    // The deleted check runs first, so a deleted and locked account gets only the
                    // deleted message.
                    if (account.IsDeleted)
                    {
                        result.Add(circle, $"Das Konto {account} ist gelöscht.");
                    }
                    else if (account.IsLocked && !(_bookLocked && _canUnlock))
                    {
                        result.Add(circle, $"Das Konto {account} ist gesperrt.");
                    }
                }
            }
            return result;
        }
    }
}
