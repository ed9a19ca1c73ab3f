using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Benutzer; ihre Daten (Passwort, Namen) lädt <see cref="PluginModelUserData"/>. </summary>
    public class PluginModelUser : PluginModelStored<User>
    {
        public PluginModelUser()
            : base("user", null, "login:text")
        {
        }

        protected override User RowToObject()
        {
            return new User(Text("login"));
        }

        protected override object[] ObjectToInsertParams(User user)
        {
            return new object[] { user.Login };
        }
    }
}
