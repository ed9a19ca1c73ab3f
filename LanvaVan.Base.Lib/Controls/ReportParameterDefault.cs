using System;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die üblichen Angaben einer Auswertung, etwa für die Kopfzeilen eines Exports. </summary>
    public class ReportParameterDefault
    {
        /// <summary> Die gewählte Buchungsstelle, null für alle. </summary>
        public IAccountingUnit ExplicitAccountingUnit { get; set; }

        public bool IsExplicitAccountingUnit => ExplicitAccountingUnit != null;

        public Assessment Assessment { get; set; }

        public IMandatoryClient MandatoryClient { get; set; }

        public DateTime Begin { get; set; }

        public DateTime End { get; set; }

        public TransactionDataEnum TransactionData { get; set; }
    }
}
