using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Benutzer; ihre Daten (Passwort, Namen) lädt <see cref="PluginModelUserData"/>. </summary>
    public class PluginModelUser : PluginModelDeletable<User>
    {
        public PluginModelUser()
        {
            Config = @"<config xmlns=""http://lanvavan.de/DBConfig"">
  <datamapping name=""id"" type=""Int32"" length=""11""/>
  <datamapping name=""login"" type=""VarChar"" length=""32""/>
  <statement name=""select"">
    <sql>SELECT u.id, u.login, u.user_creation, u.time_creation, d.id AS id_deletion, d.user_creation AS user_deletion, d.time_creation AS time_deletion
         FROM `user` u LEFT JOIN user_deletion d ON d.target = u.id WHERE u.id > ?last_id OR d.id > ?last_deletion ORDER BY u.id</sql>
    <datatype column=""last_id"" map=""id""/>
    <datatype column=""last_deletion"" map=""id""/>
  </statement>
  <statement name=""insert"">
    <sql>INSERT INTO `user` (login, user_creation, time_creation) VALUES <repeat delimiter="", "">(?login, ?user_creation, NOW())</repeat></sql>
    <datatype column=""login"" map=""login""/>
    <datatype column=""user_creation"" map=""id""/>
  </statement>
  <statement name=""delete"">
    <sql>INSERT INTO user_deletion (target, user_creation, time_creation) VALUES <repeat delimiter="", "">(?target, ?user_deletion, NOW())</repeat></sql>
    <datatype column=""target"" map=""id""/>
    <datatype column=""user_deletion"" map=""id""/>
  </statement>
</config>";
        }

        protected override User RowToObject()
        {
            return new User(ReadString(Reader.GetOrdinal("login")));
        }

        protected override object[] ObjectToInsertParams(User user)
        {
            return new object[] { user.Login };
        }
    }
}
