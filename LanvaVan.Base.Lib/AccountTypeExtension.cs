namespace LanvaVan.Base.Lib
{
    public static class AccountTypeExtension
    {
        /// <summary> Die Grundebene der Art: Main für Hauptkontoarten, Internal für interne, sonst OpenItem. </summary>
        public static AccountDegree ToAccountDegree(this IAccountType type)
        {
            return type is IMainAccountType ? AccountDegree.Main : type is IInternalAccountType ? AccountDegree.Internal : AccountDegree.OpenItem;
        }
    }
}
