using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein internes oder statistisches Konto, etwa ein SEPA-Mandat. </summary>
    public interface IInternalAccount : IAccount, IVersionedDataObject<AccountData>
    {
    }
}
