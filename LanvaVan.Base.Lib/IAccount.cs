using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Konto: Hauptkonto, offener Posten oder internes Konto. </summary>
    public interface IAccount : IUserDeletableObject, INumberNameDescriptionObject, ITagHolderObject
    {
        /// <summary> Die Kontoart des Kontos. </summary>
        IAccountType Type { get; }

        /// <summary> Die Ebene des Kontos, wie sie seine Kontoart vorgibt. </summary>
        AccountDegree Degree { get; }

        /// <summary> Das Konto ist für Buchungen gesperrt. </summary>
        bool IsLocked { get; }
    }
}
