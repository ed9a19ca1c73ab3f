using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Konto auf einer Seite einer Zeile; der Satz ist dieselbe Seite, die Gegenkonten die andere. </summary>
    public class AccountingRowAccount : UserCreatedObject
    {
        private readonly AccountingCircleRow _row;

        public AccountingRowAccount(AccountingCircleRow row, AccountingSide side, IAccount account)
        {
            _row = row;
            Side = side;
            Account = account;
        }

        public IAccount Account { get; }

        public IAccountType AccountType => Account.Type;

        /// <summary> Die Grundebene der Kontoart (Main, OpenItem, Internal). </summary>
        public AccountDegree AccountDegree => Account.Type.ToAccountDegree();

        public AccountingRow AccountingRow => _row;

        public decimal Amount => _row.Amount;

        public AccountingSide Side { get; }

        public string Text => _row.AccountingCircle.Text;

        /// <summary> Das Hauptkonto des Satzes. </summary>
        public IMainAccount MainAccount => GetSet().Select(r => r.Account).OfType<IMainAccount>().FirstOrDefault() ?? (Account as IOpenItemAccount)?.MainAccount;

        /// <summary> Das Hauptkonto der Gegenseite. </summary>
        public IMainAccount ContraAccount => Contra?.Account as IMainAccount;

        /// <summary> Das Zeilenkonto des Gegenhauptkontos. </summary>
        public AccountingRowAccount Contra => GetContras().FirstOrDefault(r => r.Account is IMainAccount);

        public IEnumerable<AccountingRowAccount> GetSet()
        {
            return _row.GetAccountingRowAccounts(Side);
        }

        public IEnumerable<AccountingRowAccount> GetSiblings()
        {
            return GetSet().Where(r => r != this);
        }

        public IEnumerable<AccountingRowAccount> GetContras()
        {
            return _row.GetAccountingRowAccounts(Side.Switch());
        }
    }
}
