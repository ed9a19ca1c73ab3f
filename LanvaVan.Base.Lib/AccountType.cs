/*
 * Holds an account type with its degree, owning client and main type, collects the accounts that
 * models attach through Add, and derives the set of types sharing its main type. Add and
 * GetAvailableAccounts lock the same list, so loading threads can attach accounts while others
 * read them.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Eine Kontoart; als solche die Art der offenen Posten einer Hauptkontoart. Die Modelle hängen
    /// die geladenen Konten an.
    /// </summary>
    public class AccountType : NumberNameDescriptionObject<NumberNameDescriptionData>, IAccountType
    {
        private readonly List<IAccount> _accounts = new List<IAccount>();

        public AccountType(IMandatoryClient mandatoryClient, AccountDegree degree, IAccountType main)
        {
            MandatoryClient = mandatoryClient;
            Degree = degree;
            // A null main makes the type its own main, so Main is never null and GetSet also works
            // on main types.
            Main = main ?? this;
        }

        public IMandatoryClient MandatoryClient { get; }

        public AccountDegree Degree { get; }

        public IAccountType Main { get; }

        public IEnumerable<IAccount> GetAvailableAccounts()
        {
            lock (_accounts)
            {
                // Materializes the Available() result under the lock, so callers enumerate a copy
                // that later Add calls cannot change.
                return _accounts.Available().ToList();
            }
        }

        public IEnumerable<IAccountType> GetSet()
        {
            // Example: main M and available types A with Main M and M itself yield M, then A; M is
            // filtered out of the client list so it appears only once, first.
            return new[] { Main }.Concat(MandatoryClient.GetAvailableAccountTypes().Where(t => t.Main == Main && t != Main));
        }

        internal void Add(IAccount account)
        {
            lock (_accounts)
            {
                _accounts.Add(account);
            }
        }
    }
}
