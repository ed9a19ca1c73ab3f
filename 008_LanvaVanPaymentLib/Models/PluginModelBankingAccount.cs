using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Die Bankkonten einer Art (banking_type) aus der Tabelle banking_account: Hauptkonto,
    /// Festschreibung, Vorgabe, FinTS-Bankkontakt und die Daten der Art (siehe BankingAccount.ToData).
    /// </summary>
    public abstract class PluginModelBankingAccount<TAccount> : PluginModelStored<TAccount>
        where TAccount : BankingAccount
    {
        private readonly BankingType _type;

        protected PluginModelBankingAccount(BankingType type)
            : base("banking_account", $"t.banking_type = '{type}'", "banking_type:text", "account:id", "persistent_booking:text", "is_default:text", "contact:id", "data:text")
        {
            _type = type;
        }

        protected override TAccount RowToObject() =>
            (TAccount)BankingAccount.Create(_type, Read<IMainAccount>("account"), bool.Parse(Text("persistent_booking")), bool.Parse(Text("is_default")), Read<BankingContactFinTs>("contact"), Text("data"));

        protected override object[] ObjectToInsertParams(TAccount account) =>
            new object[] { _type.ToString(), account.Account, account.PersistentBooking, account.IsDefault, account.Contact, account.ToData() };
    }

    public class PluginModelBankingAccountDta : PluginModelBankingAccount<BankingAccountDta>
    {
        public PluginModelBankingAccountDta() : base(BankingType.Dta) { }
    }

    public class PluginModelBankingAccountFinTs : PluginModelBankingAccount<BankingAccountFinTs>
    {
        public PluginModelBankingAccountFinTs() : base(BankingType.FinTs) { }

        /// <summary> Ein FinTS-Konto liest seine Bankdaten aus dem Datenstand seines Bankkontakts, der daher zuerst geladen wird. </summary>
        protected override BankingAccountFinTs RowToObject()
        {
            PluginModelFacade.Select<BankingContactFinTsData>();
            return base.RowToObject();
        }
    }
}
