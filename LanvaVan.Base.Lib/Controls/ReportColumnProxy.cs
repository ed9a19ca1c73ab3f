using System;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Eine weitere Spalte einer Auswertung von Buchungskreisen, die ein anderes Plugin liefert: ihr
    /// Wert je Kreis und, wenn sie es kann, die Ablage der Belege des Kreises in einem Verzeichnis.
    /// </summary>
    public class ReportColumnProxy
    {
        private readonly Func<AccountingCircle, object> _getValue;
        private readonly Func<AccountingCircle, string, string> _exportDocument;

        public ReportColumnProxy(string caption, Func<AccountingCircle, object> getValue, Func<AccountingCircle, string, string> exportDocument = null)
        {
            Caption = caption;
            _getValue = getValue;
            _exportDocument = exportDocument;
        }

        public string Caption { get; }

        public bool SupportDocumentExport => _exportDocument != null;

        public object GetValue(AccountingCircle circle)
        {
            return _getValue(circle);
        }

        /// <summary> Legt die Belege des Kreises im Verzeichnis ab und gibt den Pfad zurück. </summary>
        public string ExportDocument(AccountingCircle circle, string directory)
        {
            return _exportDocument(circle, directory);
        }
    }
}
