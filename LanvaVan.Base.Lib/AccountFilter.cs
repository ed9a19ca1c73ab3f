/*
 * Decides whether an account passes a query filter, either by membership in an explicit account
 * list or by its account type, optionally widened to every type sharing the filter type's main
 * type.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Kontenfilter einer Abfrage: Konten oder alle Konten einer Kontoart (mit ihrem Buchungssatz). </summary>
    public class AccountFilter
    {
        private readonly List<IAccount> _accounts = new List<IAccount>();
        private readonly IAccountType _accountType;
        private readonly bool _includeSet;

        public AccountFilter(IAccount account)
            : this(new[] { account })
        {
        }

        public AccountFilter(IEnumerable<IAccount> accounts)
        {
            _accounts.AddRange(accounts);
        }

        public AccountFilter(IAccountType accountType, bool includeSet)
        {
            _accountType = accountType;
            _includeSet = includeSet;
        }

        public bool Matches(IAccount account)
        {
            // A null type selects list mode; the list constructors leave it null, and a filter
            // built with a null type has an empty list and matches nothing.
            if (_accountType == null)
            {
                return _accounts.Contains(account);
            }
            // With includeSet, GetSet yields the main type plus its available subtypes, so an
            // account of any sibling type matches; otherwise only the exact type does.
            return _includeSet ? _accountType.GetSet().Contains(account.Type) : account.Type == _accountType;
        }
    }
}
