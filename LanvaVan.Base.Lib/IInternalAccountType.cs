namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Kontoart für interne Konten, etwa Kostenstellen oder Mandate. </summary>
    public interface IInternalAccountType : IAccountType
    {
    }
}
