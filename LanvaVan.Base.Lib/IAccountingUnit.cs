using System.Globalization;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Buchungswährung. Beträge werden in ihrer kleinsten Einheit (etwa Cent) gespeichert. </summary>
    public interface IAccountingUnit : IUserDeletableObject, IDefaultObject, INumberNameDescriptionObject
    {
        NumberFormatInfo NumberFormatInfo { get; }

        /// <summary> Der Betrag zu einer Anzahl kleinster Einheiten. </summary>
        decimal Convert(int amountMinorUnits);

        /// <summary> Die Anzahl kleinster Einheiten zu einem Betrag. </summary>
        int Convert(decimal amount);

        string ToString(decimal amount);
    }
}
