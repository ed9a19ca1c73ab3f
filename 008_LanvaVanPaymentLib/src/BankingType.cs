namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Der Weg, auf dem Zahlungsverkehr mit der Bank ausgetauscht wird: als Datei (DTA/SEPA-XML),
    /// über FinTS oder über EBICS.
    /// </summary>
    public enum BankingType
    {
        Dta,
        FinTs,
        Ebics
    }
}
