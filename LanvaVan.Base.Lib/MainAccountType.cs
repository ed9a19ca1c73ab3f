using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Kontoart für Hauptkonten. </summary>
    public class MainAccountType : AccountType, IMainAccountType
    {
        public MainAccountType(IMandatoryClient mandatoryClient, AccountDegree degree, bool openItem)
            : base(mandatoryClient, degree, null)
        {
            OpenItem = openItem;
        }

        public bool OpenItem { get; }

        /// <summary> Die Art offener Posten im Buchungssatz dieser Art oder null. </summary>
        public IAccountType OpenItemAccountType => GetSet().FirstOrDefault(t => t.ToAccountDegree() == AccountDegree.OpenItem);
    }
}
