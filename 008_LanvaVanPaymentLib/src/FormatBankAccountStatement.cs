namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Das Format einer Kontoauszugsdatei (siehe <see cref="FormatBankAccountStatementExtension.TryDetectImportFormat"/>).
    /// </summary>
    public enum FormatBankAccountStatement
    {
        Unknown,
        Mt940,
        Camt053
    }
}
