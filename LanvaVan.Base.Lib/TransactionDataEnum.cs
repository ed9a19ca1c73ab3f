namespace LanvaVan.Base.Lib
{
    /// <summary> Welche Buchungsdaten eine Abfrage liest. </summary>
    public enum TransactionDataEnum
    {
        /// <summary> Alle Buchungen mit ihren Originalbeträgen. </summary>
        Original,

        /// <summary> Alle Buchungen mit den Beträgen in der Buchungswährung. </summary>
        AccountingUnit,

        /// <summary> Nur gültige Buchungen: ohne Stornos und stornierte. </summary>
        VALID
    }
}
