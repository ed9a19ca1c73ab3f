using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Basis einer Buchungszeile. </summary>
    public abstract class AccountingRow : UserCreatedObject
    {
    }
}
