using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Einstellungen, je Benutzer oder global (ohne Benutzer); ihre Werte lädt <see cref="PluginModelSettingData"/>. </summary>
    public class PluginModelSetting : PluginModel<Setting>
    {
        public PluginModelSetting()
        {
            AutoLoad = true;
            Config = @"<config xmlns=""http://lanvavan.de/DBConfig"">
  <datamapping name=""id"" type=""Int32"" length=""11""/>
  <datamapping name=""name"" type=""VarChar"" length=""255""/>
  <statement name=""select"">
    <sql>SELECT id, name, `user`, user_creation, time_creation FROM setting WHERE id > ?last_id ORDER BY id</sql>
    <datatype column=""last_id"" map=""id""/>
  </statement>
  <statement name=""insert"">
    <sql>INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES <repeat delimiter="", "">(?name, ?user, ?user_creation, NOW())</repeat></sql>
    <datatype column=""name"" map=""name""/>
    <datatype column=""user"" map=""id""/>
    <datatype column=""user_creation"" map=""id""/>
  </statement>
</config>";
        }

        protected override Setting RowToObject()
        {
            return new Setting(ReadString(Reader.GetOrdinal("name")), Read<User>(Reader.GetOrdinal("user")));
        }

        protected override object[] ObjectToInsertParams(Setting setting)
        {
            return new object[] { setting.Name, setting.User };
        }
    }
}
