using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Basis der Modelle löschbarer Objekte einer Tabelle (siehe <see cref="ModelConfig"/>). </summary>
    public abstract class PluginModelStored<TObject> : PluginModelDeletable<TObject>
        where TObject : class, IUserDeletableObject
    {
        protected PluginModelStored(string table, string condition, params string[] columns)
        {
            AutoLoad = true;
            Config = ModelConfig.Create(table, condition, true, columns);
        }

        protected string Text(string column) => ReadString(Reader.GetOrdinal(column));

        protected T Read<T>(string column) where T : class, IUserCreatedObject => Read<T>(Reader.GetOrdinal(column));

        protected NumberNameDescriptionData ReadNumberNameDescription() => new NumberNameDescriptionData(Text("number"), Text("name"), Text("description"));
    }

    /// <summary> Basis der Modelle nicht löschbarer Objekte einer Tabelle (siehe <see cref="ModelConfig"/>). </summary>
    public abstract class PluginModelRecord<TObject> : PluginModel<TObject>
        where TObject : class, IUserCreatedObject
    {
        protected PluginModelRecord(string table, params string[] columns)
        {
            AutoLoad = true;
            Config = ModelConfig.Create(table, null, false, columns);
        }

        protected T Read<T>(string column) where T : class, IUserCreatedObject => Read<T>(Reader.GetOrdinal(column));
    }
}
