using System;
using System.Collections.Generic;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein offener Posten, über seine Regel einem Hauptkonto zugeordnet. </summary>
    public interface IOpenItemAccount : IAccount
    {
        /// <summary> Das Hauptkonto der Regel oder null. </summary>
        IMainAccount MainAccount { get; }

        /// <summary> Beginn der Zahlungsfristen (Beleg- oder Rechnungsdatum). </summary>
        DateTime TermsStart { get; }

        /// <summary> Die heute geltende Zahlungsbedingung oder null. </summary>
        TermOfPayment GetCurrentTerm();

        IEnumerable<TermOfPayment> GetAvailableTerms();
    }
}
