namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Auswertung von Buchungskreisen, die weitere Spalten anderer Plugins aufnimmt. </summary>
    public interface IControlReportAccountingCircle
    {
        bool ColumnProxiesCreated { get; set; }

        void AddRange(ReportColumnProxy[] proxies);
    }
}
