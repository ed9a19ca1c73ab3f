/*
 * Declares what a client exposes: its available account types, either all of them, by degree, or
 * only main or internal types, plus the open items held as accounts of those types.
 */
using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Mandant. </summary>
    public interface IMandatoryClient : IUserDeletableObject, INumberNameDescriptionObject
    {
        IEnumerable<IAccountType> GetAvailableAccountTypes();

        IEnumerable<IAccountType> GetAvailableAccountTypesByDegree(AccountDegree degree);

        IEnumerable<IMainAccountType> GetAvailableMainTypes();

        IEnumerable<IInternalAccountType> GetAvailableInternalTypes();

        IEnumerable<IOpenItemAccount> GetAvailableOpenItems();
    }
}
