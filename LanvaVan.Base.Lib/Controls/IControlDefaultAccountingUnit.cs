namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Steuerelement, das Beträge in der Standardbuchungsstelle zeigt. </summary>
    public interface IControlDefaultAccountingUnit
    {
        IAccountingUnit DefaultAccountingUnit { get; set; }
    }
}
