using System.Collections.Generic;

namespace LanvaVan.Connectors.Lib
{
    /// <summary> Ein Geschäftspartner mit seinen Bankverbindungen. </summary>
    public class Contact
    {
        public Contact(IEnumerable<BankContact> bankContacts)
        {
            BankContacts = bankContacts;
        }

        public IEnumerable<BankContact> BankContacts { get; }
    }
}
