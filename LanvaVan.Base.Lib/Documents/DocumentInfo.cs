using System;

namespace LanvaVan.Documents.Lib
{
    /// <summary> Die Daten eines Belegs; sein Inhalt liegt beim Adapter, der ihn hält. </summary>
    public class DocumentInfo
    {
        public int Id { get; set; }

        /// <summary> Die Größe des Inhalts in Bytes. </summary>
        public int Size { get; set; }

        /// <summary> Der Hashwert des Inhalts, für die Prüfung auf Dubletten. </summary>
        public string Hash { get; set; }

        /// <summary> Die Id im externen Dokumentenserver; null, wenn der Beleg nur in LanvaVan liegt. </summary>
        public int? IdExternalDms { get; set; }

        /// <summary> Die Id des Ordners. </summary>
        public int Folder { get; set; }

        public string Name { get; set; }

        public DateTime? AccountingDate { get; set; }

        public DateTime? DocumentDate { get; set; }

        public string DocumentNumber { get; set; }

        public string OrderNumber { get; set; }

        public decimal AmountGross { get; set; }

        public string AccountingText { get; set; }

        public string AccountingHint { get; set; }

        public string UserCreation { get; set; }

        public DateTime TimeCreation { get; set; }
    }
}
