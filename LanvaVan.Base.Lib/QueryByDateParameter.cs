using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary> Abfrage der Buchungsdaten eines Mandanten; mehrere Filter gelten zusammen (und). </summary>
    public class QueryByDateParameter
    {
        private readonly List<AccountFilter> _filters = new List<AccountFilter>();

        public QueryByDateParameter(IMandatoryClient mandatoryClient)
        {
            MandatoryClient = mandatoryClient;
        }

        public IMandatoryClient MandatoryClient { get; }

        public Assessment Assessment { get; set; }

        public TransactionDataEnum TransactionData { get; set; }

        public IEnumerable<AccountFilter> Filters => _filters.ToList();

        public void Add(AccountFilter filter)
        {
            _filters.Add(filter);
        }

        /// <summary> Ob das Konto jeden Filter erfüllt. </summary>
        public bool Matches(IAccount account)
        {
            return _filters.All(f => f.Matches(account));
        }
    }
}
