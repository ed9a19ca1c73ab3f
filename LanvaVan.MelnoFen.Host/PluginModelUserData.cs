using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Datenstände der Benutzer; jeder neue Stand wird dem Benutzer angehängt. </summary>
    public class PluginModelUserData : PluginModel<UserData>
    {
        public PluginModelUserData()
        {
            Config = @"<config xmlns=""http://lanvavan.de/DBConfig"">
  <datamapping name=""id"" type=""Int32"" length=""11""/>
  <datamapping name=""pass_hash"" type=""VarChar"" length=""27""/>
  <datamapping name=""name"" type=""VarChar"" length=""100""/>
  <statement name=""select"">
    <sql>SELECT id, `user`, pass_hash, fore_name, sur_name, user_creation, time_creation FROM user_data WHERE id > ?last_id ORDER BY id</sql>
    <datatype column=""last_id"" map=""id""/>
  </statement>
  <statement name=""insert"">
    <sql>INSERT INTO user_data (`user`, pass_hash, fore_name, sur_name, user_creation, time_creation) VALUES <repeat delimiter="", "">(?user, ?pass_hash, ?fore_name, ?sur_name, ?user_creation, NOW())</repeat></sql>
    <datatype column=""user"" map=""id""/>
    <datatype column=""pass_hash"" map=""pass_hash""/>
    <datatype column=""fore_name"" map=""name""/>
    <datatype column=""sur_name"" map=""name""/>
    <datatype column=""user_creation"" map=""id""/>
  </statement>
</config>";
        }

        protected override UserData RowToObject()
        {
            return new UserData(Read<User>(Reader.GetOrdinal("user")), ReadString(Reader.GetOrdinal("pass_hash")),
                                ReadString(Reader.GetOrdinal("fore_name")), ReadString(Reader.GetOrdinal("sur_name")));
        }

        protected override object[] ObjectToInsertParams(UserData data)
        {
            return new object[] { data.User, data.PassHash, data.ForeName, data.SurName };
        }

        protected override void AfterSelect(UserData data)
        {
            data.User.Add(data);
        }

        protected override void AfterInsert(UserData data)
        {
            data.User.Add(data);
        }
    }
}
