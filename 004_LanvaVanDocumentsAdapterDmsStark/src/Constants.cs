/*
 * Holds the numeric ids of the document index fields this adapter works with, their German
 * captions, and the captions of the financial accounting status values. The ids 10014, 10019 and
 * 10020 are also written as string literals in UriBuilder, so changing a value here does not
 * change the URIs built there.
 */
namespace LanvaVan.Documents.AdapterDmsStarke
{
    public static class Constants
    {
        /// <summary>
        /// These fields are static but neither const nor readonly, so any code can reassign them at
        /// run time and later readers see the new value.
        /// </summary>
        public static int IndexDocumentName = 4;
        public static int IndexAccountingDate = 10006;
        public static int IndexDocumentNumber = 10005;
        public static int IndexAccountingText = 10008;
        public static int IndexAmountGross = 10010;
        public static int IndexDelivererNumber = 10003;
        public static int IndexDelivererName = 10004;

        public static int IndexCostCenterNumber = 10017;
        public static int SubIndexCostCenterNumber = 0;

        public static int IndexStatusFinancialAccounting = 10019;
        public static int IndexStatusTransferToLanvaVan = 10020;

        public static int IndexJournalNumberLanvaVan = 10014;

        public static string IndexCaptionAccountingDate = "Belegdatum";
        public static string IndexCaptionDocumentNumber = "Belegnummer";
        public static string IndexCaptionAmountGross = "Endbetrag brutto";
        public static string IndexCaptionAccountingText = "Buchungstext";

        public static string IndexCaptionDelivererName = "Lieferant";
        public static string IndexCaptionDelivererNumber = "Lieferantennummer";
        public static string IndexCaptionCostCenterNumber = "Kostenstelle";

        public static string IndexCaptionStatusFinancialAccounting = "Finanzbuchungsstatus";
        public static string IndexCaptionStatusTransferToLanvaVan = "Übergabestatus LanvaVan";

        public static string IndexCaptionJournalNumberLanvaVan = "Journalnummer LanvaVan";

        /// <summary>
        /// Six captions, kept in this fixed order.
        /// </summary>
        public static string[] CaptionStatusFinancialAccounting = new string[] { "rechnerisch in Ordnung",
                  "sachlich in Ordnung", "Freigabe Administration", "Freigabe Geschäftsführung",
                  "Rechnung gebucht", "storniert" };

    }
}
