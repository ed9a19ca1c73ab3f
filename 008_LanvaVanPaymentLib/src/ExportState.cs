namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Der Stand des Exports einer Zahlungsanweisung.
    /// </summary>
    public enum ExportState
    {
        Prepared,
        Success,
        Failed,
        Skipped
    }
}
