/*
 * Maps a banking account to its banking type: BankingAccountDta instances give Dta, and every
 * other value, null included, gives FinTs.
 */
namespace LanvaVan.Payment.Lib
{
    public static class BankingAccountExtension
    {
        public static BankingType ToBankingType(this BankingAccount bankingAccount)
        {
            if (bankingAccount is BankingAccountDta)
            {
                return BankingType.Dta;
            }

            return BankingType.FinTs;
        }
    }
}
