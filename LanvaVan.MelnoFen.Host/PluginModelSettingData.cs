/*
 * Reads and writes rows of "setting_data", each with its setting id, array index and memo value,
 * resolving the parent Setting by id. AfterSelect and AfterInsert both add the value to its
 * parent, so a Setting holds both loaded values and values inserted during the session.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Werte der Einstellungen; jeder Wert wird seiner Einstellung angehängt. </summary>
    public class PluginModelSettingData : PluginModelRecord<SettingData>
    {
        public PluginModelSettingData()
            : base("setting_data", "setting:id", "array_index:id", "value:memo")
        {
            AutoLoad = true;
        }

        protected override SettingData RowToObject()
        {
            return new SettingData(Read<Setting>("setting"), ReadInt(Reader.GetOrdinal("array_index")), ReadString(Reader.GetOrdinal("value")));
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
