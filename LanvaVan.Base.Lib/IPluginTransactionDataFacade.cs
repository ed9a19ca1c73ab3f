using System;
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die Buchungsdaten: Abfragen von Kreisen und Salden und das Buchen. </summary>
    public interface IPluginTransactionDataFacade : IPlugin
    {
        /// <summary> Nach jedem Buchen; kann in jedem Thread kommen. </summary>
        event EventHandler Booked;

        IEnumerable<AccountingCircle> GetAccountingCircles(QueryByDateFieldParameter query);

        IEnumerable<SimpleBalance> GetSimpleBalances(QueryByDateParameter parameter);

        /// <summary> Bucht und speichert die Kreise mit Ids und Journalnummern, in der Transaktion des Aufrufers. </summary>
        void Book(List<AccountingCircle> circles);
    }
}
