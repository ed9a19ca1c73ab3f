namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Führt einen längeren Vorgang ohne Transaktion mit einem Fortschrittsdialog aus. </summary>
    public class AsyncProcessProgressSupporter : TransactionRepeater
    {
        public AsyncProcessProgressSupporter(string title)
        {
            ActionName = title;
            MaxAttempts = 1;
            UseTransactionScope = false;
        }
    }
}
