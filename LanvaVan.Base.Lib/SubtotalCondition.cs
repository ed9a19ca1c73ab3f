namespace LanvaVan.Base.Lib
{
    /// <summary> Welche Seite als Zwischensumme eines Kontos gezeigt wird. </summary>
    public enum SubtotalCondition
    {
        Debit,
        Credit
    }
}
