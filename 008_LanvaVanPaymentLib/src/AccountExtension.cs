/*
 * Returns true only when the account is an IMainAccount carrying the money-account tag; any other
 * account type gives false.
 */
using LanvaVan.Base.Lib;

namespace LanvaVan.Payment.Lib
{
    public static class AccountExtension
    {
        public static bool IsMoneyAccount(this IAccount account)
        {
            return account is IMainAccount mainAccount && mainAccount.HasTag(Constants.TagMoneyAccount);
        }
    }
}
