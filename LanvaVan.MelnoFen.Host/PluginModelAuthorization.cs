/*
 * Maps rows of the "authorization" table, user by id and path as text, to Authorization objects,
 * and supplies user and path in the same column order for inserts.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die den Benutzern erteilten Berechtigungen. </summary>
    public class PluginModelAuthorization : PluginModelStored<Authorization>
    {
        public PluginModelAuthorization()
            : base("authorization", null, "user:id", "path:text")
        {
        }

        protected override Authorization RowToObject()
        {
            return new Authorization(Read<User>("user"), Text("path"));
        }

        protected override object[] ObjectToInsertParams(Authorization authorization)
        {
            return new object[] { authorization.User, authorization.Path };
        }
    }
}
