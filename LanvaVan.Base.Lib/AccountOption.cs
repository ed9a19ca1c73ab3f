namespace LanvaVan.Base.Lib
{
    /// <summary> Gruppierungsschlüssel: ein Konto oder, ohne Konto, eine Kontoart. Gleich sind Optionen desselben Kontos und derselben Art. </summary>
    public class AccountOption
    {
        public AccountOption(IAccountType accountType)
        {
            AccountType = accountType;
        }

        public AccountOption(IAccount account)
            : this(account.Type)
        {
            Account = account;
        }

        /// <summary> Null, wenn die Option aus einer Kontoart entstand. </summary>
        public IAccount Account { get; }

        public IAccountType AccountType { get; }

        public string Description => Account != null ? Account.Description : AccountType?.Description;

        public override bool Equals(object obj)
        {
            return obj is AccountOption other && Equals(Account, other.Account) && Equals(AccountType, other.AccountType);
        }

        public override int GetHashCode()
        {
            return (Account?.GetHashCode() ?? 0) ^ (AccountType?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return Account?.ToString() ?? AccountType?.ToString();
        }
    }
}
