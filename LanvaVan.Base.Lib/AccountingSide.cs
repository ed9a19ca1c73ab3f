namespace LanvaVan.Base.Lib
{
    /// <summary> Soll (1) oder Haben (-1). </summary>
    public enum AccountingSide
    {
        Debit = 1,
        Credit = -1,
        Soll = Debit,
        Haben = Credit,
        Active = Debit,
        Passive = Credit
    }
}
