/*
 * Maps mandatory clients to and from stored rows holding number, name and description; the insert
 * values follow the order of the column names passed to the base constructor.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    public class PluginModelMandatoryClient : PluginModelStored<MandatoryClient>
    {
        public PluginModelMandatoryClient()
            : base("mandatory_client", null, "number:text", "name:text", "description:text")
        {
        }

        protected override MandatoryClient RowToObject()
        {
            var client = new MandatoryClient();
            client.Add(ReadNumberNameDescription());
            return client;
        }

        protected override object[] ObjectToInsertParams(MandatoryClient client) => new object[] { client.Number, client.Name, client.Description };
    }
}
