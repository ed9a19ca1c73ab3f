namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Die Ebene einer Kontoart und ihrer Konten. Hauptkontoarten sind Main oder Contrahierter
    /// (Personenkonten), Arten offener Posten OpenItem oder DEBITOR; AccountType steht für die
    /// Auswahl ganzer Kontoarten.
    /// </summary>
    public enum AccountDegree
    {
        AccountType,
        Main,
        Contrahierter,
        OpenItem,
        DEBITOR,
        Internal
    }
}
