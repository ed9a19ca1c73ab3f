/*
 * Maps FinTS bank contacts, each holding only its mandatory client, and their data records, which
 * keep the contact's FinTS data as memo text. A loaded data record adds itself to its contact in
 * AfterSelect. For that reason, PluginModelBankingAccountFinTs selects these records before it
 * reads an account.
 */
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary> Die FinTS-Bankkontakte der Mandanten. </summary>
    public class PluginModelBankingContactFinTs : PluginModelStored<BankingContactFinTs>
    {
        public PluginModelBankingContactFinTs()
            : base("banking_contact_fints", null, "mandatory_client:id")
        {
        }

        protected override BankingContactFinTs RowToObject() => new BankingContactFinTs(Read<IMandatoryClient>("mandatory_client"));

        protected override object[] ObjectToInsertParams(BankingContactFinTs contact) => new object[] { contact.MandatoryClient };
    }

    /// <summary> Die Datenstände der FinTS-Bankkontakte: der FinTS-Kontakt als XML; jeder wird seinem Bankkontakt angehängt. </summary>
    public class PluginModelBankingContactFinTsData : PluginModelRecord<BankingContactFinTsData>
    {
        public PluginModelBankingContactFinTsData()
            : base("banking_contact_fints_data", "contact:id", "data:memo")
        {
        }

        protected override BankingContactFinTsData RowToObject() =>
            new BankingContactFinTsData(Read<BankingContactFinTs>("contact"), ReadString(Reader.GetOrdinal("data")));

        /// <summary>
        /// ToData produces the memo text that RowToObject later hands back to the constructor.
        /// </summary>
        protected override object[] ObjectToInsertParams(BankingContactFinTsData data) => new object[] { data.Contact, data.ToData() };

        /// <summary>
        /// Only loading attaches a record here; AfterInsert is not overridden.
        /// </summary>
        protected override void AfterSelect(BankingContactFinTsData data) => ((BankingContactFinTs)data.Contact).Add(data);
    }
}
