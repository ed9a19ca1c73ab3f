/*
 * Keeps a client's account types in a locked list that the account type models fill through Add.
 * Every query starts from one snapshot of the available types and filters it further.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Mandant mit seinen Kontoarten; die Modelle hängen die geladenen Arten an. </summary>
    public class MandatoryClient : NumberNameDescriptionObject<NumberNameDescriptionData>, IMandatoryClient
    {
        private readonly List<IAccountType> _accountTypes = new List<IAccountType>();

        public IEnumerable<IAccountType> GetAvailableAccountTypes()
        {
            lock (_accountTypes)
            {
                // ToList copies the filtered types while the lock is held, so callers enumerate a
                // separate list that a concurrent Add cannot disturb.
                return _accountTypes.Available().ToList();
            }
        }

        public IEnumerable<IAccountType> GetAvailableAccountTypesByDegree(AccountDegree degree)
        {
            return GetAvailableAccountTypes().Where(t => t.Degree == degree);
        }

        public IEnumerable<IMainAccountType> GetAvailableMainTypes()
        {
            return GetAvailableAccountTypes().OfType<IMainAccountType>();
        }

        public IEnumerable<IInternalAccountType> GetAvailableInternalTypes()
        {
            return GetAvailableAccountTypes().OfType<IInternalAccountType>();
        }

        public IEnumerable<IOpenItemAccount> GetAvailableOpenItems()
        {
            // Walks the accounts of each available type and keeps only open items. SelectMany is
            // deferred, so GetAvailableAccounts runs again on every enumeration.
            return GetAvailableAccountTypes().SelectMany(t => t.GetAvailableAccounts()).OfType<IOpenItemAccount>();
        }

        /// <summary>
        /// Internal, so only code in this assembly can attach a type; PluginModelAccountType does
        /// this after select and after insert.
        /// </summary>
        internal void Add(IAccountType accountType)
        {
            lock (_accountTypes)
            {
                _accountTypes.Add(accountType);
            }
        }
    }
}
