using System;
using System.Collections.Generic;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.BookLib
{
    /// <summary> Neue, noch nicht gebuchte offene Posten je Hauptkonto und Nummer, damit mehrere Kreise denselben verwenden. </summary>
    public class DynamicOpenItemCache
    {
        private readonly Dictionary<Tuple<IMainAccount, string>, IOpenItemAccount> _openItems = new Dictionary<Tuple<IMainAccount, string>, IOpenItemAccount>();

        /// <summary> Der gemerkte offene Posten zu Konto und Nummer oder ein neuer mit Regel und Kontodaten ab dem Datum. </summary>
        public IOpenItemAccount GetOrCreateOpenItem(IMainAccount account, string number, string name, string description, string memo, DateTime date, User userCreation, bool allowTags)
        {
            var key = Tuple.Create(account, number);
            lock (_openItems)
            {
                if (!_openItems.TryGetValue(key, out var openItem) || openItem.IsPersisted)
                {
                    var created = new OpenItemAccount(account) { UserCreation = userCreation };
                    created.Add(new AccountData(created, number, name, string.IsNullOrEmpty(memo) ? description : memo, date, account.Category, SubtotalCondition.Debit, false, allowTags, allowTags));
                    _openItems[key] = openItem = created;
                }
                return openItem;
            }
        }
    }
}
