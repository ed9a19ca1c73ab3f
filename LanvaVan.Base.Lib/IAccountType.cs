using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Kontoart eines Mandanten. </summary>
    public interface IAccountType : IUserDeletableObject, INumberNameDescriptionObject, ITagHolderObject
    {
        IMandatoryClient MandatoryClient { get; }

        /// <summary> Die Ebene der Konten dieser Art. </summary>
        AccountDegree Degree { get; }

        /// <summary> Die Hauptkontoart des Buchungssatzes dieser Art. </summary>
        IAccountType Main { get; }

        /// <summary> Die nicht gelöschten Konten dieser Art, gesperrte eingeschlossen. </summary>
        IEnumerable<IAccount> GetAvailableAccounts();

        /// <summary> Die Arten, die den Buchungssatz bilden: die Hauptkontoart mit ihren Arten für offene Posten und interne Konten. </summary>
        IEnumerable<IAccountType> GetSet();
    }
}
