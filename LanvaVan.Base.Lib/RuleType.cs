namespace LanvaVan.Base.Lib
{
    public enum RuleType
    {
        /// <summary> Die Regel ordnet einen offenen Posten einem Hauptkonto zu. </summary>
        OpenItem
    }
}
