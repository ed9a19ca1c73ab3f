using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Werte der Einstellungen; jeder Wert wird seiner Einstellung angehängt. </summary>
    public class PluginModelSettingData : PluginModel<SettingData>
    {
        public PluginModelSettingData()
        {
            AutoLoad = true;
            Config = @"<config xmlns=""http://lanvavan.de/DBConfig"">
  <datamapping name=""id"" type=""Int32"" length=""11""/>
  <datamapping name=""value"" type=""Text"" length=""65535""/>
  <statement name=""select"">
    <sql>SELECT id, setting, array_index, value, user_creation, time_creation FROM setting_data WHERE id > ?last_id ORDER BY id</sql>
    <datatype column=""last_id"" map=""id""/>
  </statement>
  <statement name=""insert"">
    <sql>INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES <repeat delimiter="", "">(?setting, ?array_index, ?value, ?user_creation, NOW())</repeat></sql>
    <datatype column=""setting"" map=""id""/>
    <datatype column=""array_index"" map=""id""/>
    <datatype column=""value"" map=""value""/>
    <datatype column=""user_creation"" map=""id""/>
  </statement>
</config>";
        }

        protected override SettingData RowToObject()
        {
            return new SettingData(Read<Setting>(Reader.GetOrdinal("setting")), ReadInt(Reader.GetOrdinal("array_index")), ReadString(Reader.GetOrdinal("value")));
        }

        protected override object[] ObjectToInsertParams(SettingData data)
        {
            return new object[] { data.Parent, data.ArrayIndex, data.Value };
        }

        protected override void AfterSelect(SettingData data)
        {
            data.Parent.Add(data);
        }

        protected override void AfterInsert(SettingData data)
        {
            data.Parent.Add(data);
        }
    }
}
