/*
 * Reads and writes named settings through the model facade. A Setting is identified by its name
 * and its user, where a null user means global, and its values are stored as SettingData rows with
 * a position index. Reads of a user's setting fall back to the global one when the user's has no
 * values. Saving never edits rows: it creates the Setting only on first use and then saves new
 * SettingData rows. Overloads without a user act for PluginAuth.Current.
 */
using System.Linq;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Einstellungen in der Datenbank, je Benutzer oder global (ohne Benutzer). Hat der Benutzer
    /// keinen eigenen Wert, gilt der globale. Jede Speicherung hängt einen neuen Datenstand an.
    /// </summary>
    public class PluginSettingsManagement : Plugin, IPluginSettingsManagement
    {
        [Requirement]
        public IPluginAuth PluginAuth { get; set; }

        [Requirement]
        public IPluginModelFacade PluginModelFacade { get; set; }

        public void ClearSetting(string name)
        {
            ClearSetting(name, PluginAuth.Current);
        }

        public void ClearSetting(string name, User user)
        {
            // The cast makes null a single element of the params array. An uncast null would bind
            // as the array itself, and values.Length in SaveSetting would then throw.
            SaveSetting(name, user, (string)null);
        }

        public string GetValue(string name)
        {
            return GetValue(name, PluginAuth.Current);
        }

        public string GetValue(string name, User user)
        {
            // Returns the first value, or null when no value exists.
            return GetValues(name, user).FirstOrDefault();
        }

        public string[] GetValues(string name)
        {
            return GetValues(name, PluginAuth.Current);
        }

        public string[] GetValues(string name, User user)
        {
            // The return value is discarded. The call only precedes Find and GetValues so that
            // they run after the setting data have been selected.
            PluginModelFacade.Select<SettingData>();
            var setting = Find(name, user);
            // For example, if the user's "x" exists but has no values, the global "x" is read
            // instead. When user is already null, there is no second lookup.
            if ((setting == null || setting.GetValues().Length == 0) && user != null)
            {
                setting = Find(name, null);
            }
            // Never returns null; when neither setting exists, the result is an empty array.
            return setting?.GetValues() ?? new string[0];
        }

        public void SaveSetting(string name, params string[] values)
        {
            SaveSetting(name, PluginAuth.Current, values);
        }

        public void SaveSetting(string name, User user, params string[] values)
        {
            PluginModelFacade.Select<SettingData>();
            var setting = Find(name, user);
            // The Setting row is created and saved only the first time this name and user pair is
            // saved.
            if (setting == null)
            {
                setting = new Setting(name, user);
                PluginModelFacade.Save(setting);
            }
            // Ohne Werte wird die Einstellung geleert: ein leerer Wert beginnt einen neuen Datenstand.
            values = values.Length == 0 ? new string[] { null } : values;
            // Each value keeps its position as an index. For example, ("a", "b") becomes (setting,
            // 0, "a") and (setting, 1, "b"), saved together in one call.
            PluginModelFacade.Save(values.Select((value, index) => new SettingData(setting, index, value)).ToArray());
        }

        private Setting Find(string name, User user)
        {
            // Users are compared by Id with null propagation, so a global setting matches only a
            // null user. If there are several matches, the last one selected wins.
            return PluginModelFacade.Select<Setting>(s => s.Name == name && s.User?.Id == user?.Id).LastOrDefault();
        }
    }
}
