/*
 * Maps the account_type table to main, open item and internal account types, with one model per
 * kind filtered on the kind column. Each row becomes a type through the subclass's Create and then
 * receives its number, name and description. After selecting or inserting, the type is attached to
 * its MandatoryClient, so the client's queries include it.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Die Kontoarten einer Art (kind) aus der Tabelle account_type; jede geladene Art wird ihrem Mandanten angehängt. </summary>
    public abstract class PluginModelAccountType<TType> : PluginModelStored<TType>
        where TType : AccountType
    {
        private readonly string _kind;

        protected PluginModelAccountType(string kind)
            : base("account_type", $"t.kind = '{kind}'", "mandatory_client:id", "kind:text", "degree:text", "main:id", "open_item:text", "number:text", "name:text", "description:text")
        {
            _kind = kind;
        }

        protected abstract TType Create(IMandatoryClient mandatoryClient, AccountDegree degree, IAccountType main, bool openItem);

        protected override TType RowToObject()
        {
            // All four columns are always read, but each subclass uses a different subset. Main
            // types ignore main, open item types ignore open_item, and internal types ignore
            // degree and open_item.
            var type = Create(Read<IMandatoryClient>("mandatory_client"), Text("degree").Parse<AccountDegree>(), Read<IAccountType>("main"), bool.Parse(Text("open_item")));
            type.Add(ReadNumberNameDescription());
            return type;
        }

        protected override object[] ObjectToInsertParams(TType type) =>
            new object[] { type.MandatoryClient, _kind, type.Degree, type.Main == type ? null : type.Main, (type as IMainAccountType)?.OpenItem ?? false, type.Number, type.Name, type.Description };

        protected override void AfterSelect(TType type) => (type.MandatoryClient as MandatoryClient)?.Add(type);

        protected override void AfterInsert(TType type) => (type.MandatoryClient as MandatoryClient)?.Add(type);
    }

    public class PluginModelMainAccountType : PluginModelAccountType<MainAccountType>
    {
        public PluginModelMainAccountType() : base("Main") { }

        /// <summary>
        /// The main column is dropped; MainAccountType always passes null as main to the base.
        /// </summary>
        protected override MainAccountType Create(IMandatoryClient mandatoryClient, AccountDegree degree, IAccountType main, bool openItem) =>
            new MainAccountType(mandatoryClient, degree, openItem);
    }

    /// <summary> Die Arten der offenen Posten. </summary>
    public class PluginModelOpenItemAccountType : PluginModelAccountType<AccountType>
    {
        public PluginModelOpenItemAccountType() : base("OpenItem") { }

        protected override AccountType Create(IMandatoryClient mandatoryClient, AccountDegree degree, IAccountType main, bool openItem) =>
            new AccountType(mandatoryClient, degree, main);
    }

    public class PluginModelInternalAccountType : PluginModelAccountType<InternalAccountType>
    {
        public PluginModelInternalAccountType() : base("Internal") { }

        /// <summary>
        /// The degree column is dropped; InternalAccountType always uses AccountDegree.Internal.
        /// </summary>
        protected override InternalAccountType Create(IMandatoryClient mandatoryClient, AccountDegree degree, IAccountType main, bool openItem) =>
            new InternalAccountType(mandatoryClient, main);
    }
}
