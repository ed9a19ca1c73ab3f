using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die den Benutzern erteilten Berechtigungen. </summary>
    public class PluginModelAuthorization : PluginModelDeletable<Authorization>
    {
        public PluginModelAuthorization()
        {
            Config = @"<config xmlns=""http://lanvavan.de/DBConfig"">
  <datamapping name=""id"" type=""Int32"" length=""11""/>
  <datamapping name=""path"" type=""VarChar"" length=""255""/>
  <statement name=""select"">
    <sql>SELECT a.id, a.`user`, a.path, a.user_creation, a.time_creation, d.id AS id_deletion, d.user_creation AS user_deletion, d.time_creation AS time_deletion
         FROM `authorization` a LEFT JOIN authorization_deletion d ON d.target = a.id WHERE a.id > ?last_id OR d.id > ?last_deletion ORDER BY a.id</sql>
    <datatype column=""last_id"" map=""id""/>
    <datatype column=""last_deletion"" map=""id""/>
  </statement>
  <statement name=""insert"">
    <sql>INSERT INTO `authorization` (`user`, path, user_creation, time_creation) VALUES <repeat delimiter="", "">(?user, ?path, ?user_creation, NOW())</repeat></sql>
    <datatype column=""user"" map=""id""/>
    <datatype column=""path"" map=""path""/>
    <datatype column=""user_creation"" map=""id""/>
  </statement>
  <statement name=""delete"">
    <sql>INSERT INTO authorization_deletion (target, user_creation, time_creation) VALUES <repeat delimiter="", "">(?target, ?user_deletion, NOW())</repeat></sql>
    <datatype column=""target"" map=""id""/>
    <datatype column=""user_deletion"" map=""id""/>
  </statement>
</config>";
        }

        protected override Authorization RowToObject()
        {
            return new Authorization(Read<User>(Reader.GetOrdinal("user")), ReadString(Reader.GetOrdinal("path")));
        }

        protected override object[] ObjectToInsertParams(Authorization authorization)
        {
            return new object[] { authorization.User, authorization.Path };
        }
    }
}
