namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Basis der Modelle löschbarer Objekte einer Tabelle (siehe <see cref="ModelConfig"/>). Sie
    /// laden beim ersten Zugriff; nur Modelle, deren erstes Laden beobachtet wird, laden beim Öffnen
    /// der Datenbank im Hintergrund (AutoLoad), denn gleichzeitig ladende Modelle, die einander
    /// nachschlagen, warten aufeinander.
    /// </summary>
    public abstract class PluginModelStored<TObject> : PluginModelDeletable<TObject>
        where TObject : class, IUserDeletableObject
    {
        protected PluginModelStored(string table, string condition, params string[] columns)
        {
            Config = ModelConfig.Create(table, condition, true, columns);
        }

        protected string Text(string column) => ReadString(Reader.GetOrdinal(column));

        protected T Read<T>(string column) where T : class, IUserCreatedObject => Read<T>(Reader.GetOrdinal(column));

        protected NumberNameDescriptionData ReadNumberNameDescription() => new NumberNameDescriptionData(Text("number"), Text("name"), Text("description"));
    }

    /// <summary> Basis der Modelle nicht löschbarer Objekte einer Tabelle (siehe <see cref="ModelConfig"/>); sie laden beim ersten Zugriff. </summary>
    public abstract class PluginModelRecord<TObject> : PluginModel<TObject>
        where TObject : class, IUserCreatedObject
    {
        protected PluginModelRecord(string table, params string[] columns)
        {
            Config = ModelConfig.Create(table, null, false, columns);
        }

        protected T Read<T>(string column) where T : class, IUserCreatedObject => Read<T>(Reader.GetOrdinal(column));
    }
}
