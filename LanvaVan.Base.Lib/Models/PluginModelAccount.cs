/*
 * Loads and stores rows of the account table for one kind. Each row becomes a main, open item or
 * internal account through the subclass's Create and then receives a single AccountData built from
 * the row's columns. After an account is selected or inserted, it is attached to its AccountType,
 * so the type knows its accounts.
 */
using System;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary>
    /// Die Konten einer Art (kind) aus der Tabelle account mit ihrem Datenstand; jedes Konto wird
    /// seiner Kontoart angehängt. Ein Konto ohne Datenstand erhält als Fristbeginn den heutigen Tag.
    /// </summary>
    public abstract class PluginModelAccount<TAccount> : PluginModelStored<TAccount>
        where TAccount : Account
    {
        private readonly string _kind;

        /// <summary>
        /// The filter limits the shared account table to this kind. The column list sets the order
        /// that ObjectToInsertParams must follow value by value, so the two change together.
        /// </summary>
        protected PluginModelAccount(string kind)
            : base("account", $"t.kind = '{kind}'", "account_type:id", "kind:text", "use_open_items:text", "main_account:id", "number:text", "name:text", "description:text",
                   "term_start:date", "terms:text", "category:text", "is_locked:text")
        {
            _kind = kind;
        }

        protected abstract TAccount Create(IAccountType type);

        protected override TAccount RowToObject()
        {
            var account = Create(Read<IAccountType>("account_type"));
            var category = Text("category");
            // Each loaded account gets exactly one data state. is_locked goes through bool.Parse,
            // so any text other than true or false (in any case) throws. A null category column
            // gives no Category.
            account.Add(new AccountData(account, Text("number"), Text("name"), Text("description"), ReadDateTime(Reader.GetOrdinal("term_start")),
                                        category == null ? null : new Category(category), SubtotalCondition.Debit, bool.Parse(Text("is_locked")), true, true));
            return account;
        }

        /// <summary>
        /// The kind value comes from _kind, not from the account. use_open_items falls back to
        /// false and main_account to null for accounts that are neither main accounts nor open
        /// items. Without a data state, term start is today, terms are empty and the category is
        /// null.
        /// </summary>
        protected override object[] ObjectToInsertParams(TAccount account) =>
            new object[]
            {
                account.Type, _kind, (account as IMainAccount)?.UseOpenItems ?? false, (account as IOpenItemAccount)?.MainAccount, account.Number, account.Name, account.Description,
                account.HasData ? account.GetLast().TermStart : DateTime.Today, (account as OpenItemAccount)?.Terms ?? string.Empty,
                account.HasData ? account.GetLast().Category?.Name : null, account.IsLocked
            };

        protected override void AfterSelect(TAccount account) => (account.Type as AccountType)?.Add(account);

        protected override void AfterInsert(TAccount account) => (account.Type as AccountType)?.Add(account);
    }

    public class PluginModelMainAccount : PluginModelAccount<MainAccount>
    {
        public PluginModelMainAccount() : base("Main") { }

        /// <summary>
        /// use_open_items must hold parsable bool text; the type's own OpenItem flag is not
        /// consulted here.
        /// </summary>
        protected override MainAccount Create(IAccountType type) => new MainAccount(type, bool.Parse(Text("use_open_items")));
    }

    /// <summary> Die offenen Posten mit ihrer Regel und ihren Zahlungsbedingungen. </summary>
    public class PluginModelOpenItemAccount : PluginModelAccount<OpenItemAccount>
    {
        public PluginModelOpenItemAccount() : base("OpenItem") { }

        protected override OpenItemAccount Create(IAccountType type)
        {
            // The open item gets a class built from its own type. Only when a main account is read
            // does it get an OpenItem rule linking back to it; otherwise its MainAccount stays
            // null.
            var openItem = new OpenItemAccount(new AccountClass(type)) { Terms = Text("terms") };
            var main = Read<IMainAccount>("main_account");
            if (main != null)
            {
                openItem.Add(new Rule(RuleType.OpenItem, main, openItem));
            }
            return openItem;
        }
    }

    public class PluginModelInternalAccount : PluginModelAccount<InternalAccount>
    {
        public PluginModelInternalAccount() : base("Internal") { }

        /// <summary>
        /// Internal accounts take nothing beyond the type and the shared data state.
        /// </summary>
        protected override InternalAccount Create(IAccountType type) => new InternalAccount(type);
    }
}
