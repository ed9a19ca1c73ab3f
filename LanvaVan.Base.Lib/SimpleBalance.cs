using System;
using System.Collections.Generic;

namespace LanvaVan.Base.Lib
{
    /// <summary> Der Saldo eines Kontos: Soll positiv, Haben negativ. </summary>
    public class SimpleBalance : Balance
    {
        public SimpleBalance(IEnumerable<IAccount> accounts, decimal amount, DateTime lastChange, IAccountingUnit defaultAccountingUnit)
            : base(accounts)
        {
            Amount = amount;
            LastChange = lastChange;
            DefaultAccountingUnit = defaultAccountingUnit;
        }

        public decimal Amount { get; }

        /// <summary> Das Buchungsdatum der letzten Buchung. </summary>
        public DateTime LastChange { get; }

        public IAccountingUnit DefaultAccountingUnit { get; }
    }
}
