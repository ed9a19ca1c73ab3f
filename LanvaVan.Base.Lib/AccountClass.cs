namespace LanvaVan.Base.Lib
{
    /// <summary> Die Klasse, die neuen offenen Posten ihre Kontoart gibt. </summary>
    public class AccountClass
    {
        public AccountClass(IAccountType accountType)
        {
            AccountType = accountType;
        }

        public IAccountType AccountType { get; }
    }
}
