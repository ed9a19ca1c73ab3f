namespace LanvaVan.Base.Lib
{
    /// <summary> Welche Buchungsdaten eine Auswertung liest. </summary>
    public interface ISettingTransactionData
    {
        TransactionDataEnum TransactionData { get; set; }
    }
}
