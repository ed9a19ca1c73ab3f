using LanvaVan.Base.Lib;

namespace LanvaVan.Payment.Lib
{
    public static class MainAccountExtension
    {
        /// <summary>
        /// Number and name of the account for lists of banking accounts, e.g. "1200 Bank".
        /// </summary>
        public static string ToStringRpic(this IMainAccount account)
        {
            return (account.Number + " " + account.Name).Trim();
        }
    }
}
