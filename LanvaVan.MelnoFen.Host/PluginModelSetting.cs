using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Die Einstellungen, je Benutzer oder global (ohne Benutzer); ihre Werte lädt <see cref="PluginModelSettingData"/>. </summary>
    public class PluginModelSetting : PluginModelRecord<Setting>
    {
        public PluginModelSetting()
            : base("setting", "name:text", "user:id")
        {
            AutoLoad = true;
        }

        protected override Setting RowToObject()
        {
            return new Setting(ReadString(Reader.GetOrdinal("name")), Read<User>("user"));
        }

        protected override object[] ObjectToInsertParams(Setting setting)
        {
            return new object[] { setting.Name, setting.User };
        }
    }
}
