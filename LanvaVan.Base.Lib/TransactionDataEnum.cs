using System.ComponentModel.DataAnnotations;

namespace LanvaVan.Base.Lib
{
    /// <summary> Welche Buchungsdaten eine Abfrage liest. </summary>
    public enum TransactionDataEnum
    {
        /// <summary> Alle Buchungen mit ihren Originalbeträgen. </summary>
        [Display(Name = "Originalbeträge")]
        Original,

        /// <summary> Alle Buchungen mit den Beträgen in der Buchungswährung. </summary>
        [Display(Name = "Beträge der Buchungsstelle")]
        AccountingUnit,

        /// <summary> Nur gültige Buchungen: ohne Stornos und stornierte. </summary>
        [Display(Name = "nur gültige Buchungen")]
        VALID
    }
}
