namespace LanvaVan.Base.Lib
{
    /// <summary> Die Herkunft eines Buchungskreises. </summary>
    public class AccountingCircleSource
    {
        /// <summary> Die Id des Geschäftsobjekts, aus dem der Kreis entstand (etwa Bankumsatz oder Zahlungsanweisung). </summary>
        public int Reference { get; set; }
    }
}
