namespace LanvaVan.Base.ReportsLib
{
    /// <summary> Die Nummern der Exportvarianten, wie sie ExcelExporterRoot.SelectedExport liefert. </summary>
    public static class ReportExport
    {
        /// <summary> Der Export, der vorher in einem Dialog weitere Angaben erfragt. </summary>
        public const int ExcelWithOptionDialog = 3;
    }
}
