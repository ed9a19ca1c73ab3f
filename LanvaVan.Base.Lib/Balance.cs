using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary> Der Schlüssel eines Saldos: die Konten, deren Buchungen er zusammenfasst. </summary>
    public class Balance
    {
        public Balance(IEnumerable<IAccount> accounts)
        {
            Accounts = accounts.ToList();
        }

        public IEnumerable<IAccount> Accounts { get; }

        /// <summary> Das erste Konto des Schlüssels. </summary>
        public IAccount Account => Accounts.First();
    }
}
