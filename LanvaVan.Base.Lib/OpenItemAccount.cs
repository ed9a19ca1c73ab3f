using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein offener Posten; neu erzeugt ist er dynamisch, bis er gebucht wird. </summary>
    public class OpenItemAccount : Account, IOpenItemAccount
    {
        private readonly List<TermOfPayment> _terms = new List<TermOfPayment>();
        private Rule _rule;

        public OpenItemAccount(AccountClass accountClass)
            : base(accountClass.AccountType)
        {
        }

        /// <summary> Ein neuer offener Posten des Hauptkontos mit seiner Regel. </summary>
        public OpenItemAccount(IMainAccount mainAccount)
            : this(mainAccount.OpenItemClass ?? new AccountClass(mainAccount.OpenItemAccountType))
        {
            Add(new Rule(RuleType.OpenItem, mainAccount, this));
        }

        public IMainAccount MainAccount => _rule?.MainAccount;

        public DateTime TermsStart => FromLastData(d => d.TermStart);

        public void Add(Rule rule)
        {
            _rule = rule;
        }

        public IEnumerable<TermOfPayment> GetAvailableTerms()
        {
            return _terms.ToList();
        }

        /// <summary> Die erste Bedingung, deren Frist heute noch läuft, sonst die letzte. </summary>
        public TermOfPayment GetCurrentTerm()
        {
            return _terms.FirstOrDefault(t => TermsStart.AddDays(t.Days) >= DateTime.Today) ?? _terms.LastOrDefault();
        }

        internal string Terms
        {
            get => string.Join(";", _terms.Select(t => t.Days + ":" + t.Discount.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            set
            {
                _terms.Clear();
                _terms.AddRange(TermOfPayment.Parse(value));
            }
        }
    }
}
