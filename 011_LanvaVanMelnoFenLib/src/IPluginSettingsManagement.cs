using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Replacement for Configuration.Settings
	/// </summary>
	public interface IPluginSettingsManagement : IPlugin
	{
        /// <summary>
        /// Clears setting of name _name_ for current user
        /// </summary>
        void ClearSetting(string name);

        /// <summary>
        /// Clears setting of name _name_ for user _user_
        /// </summary>
        void ClearSetting(string name, User user);

        /// <summary>
        /// Returns a setting value for the current user.
        /// </summary>
        string GetValue(string name);

        /// <summary>
        /// Returns a setting value for the given user.
        /// </summary>
        string GetValue(string name, User user);

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>An array of values</returns>
        string[] GetValues(string name);

        /// <summary>
        /// Gets the values from user.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="user">The user.</param>
        /// <returns>An array of values</returns>
        string[] GetValues(string name, User user);

        /// <summary>
        /// Saves setting values for the current user.
        /// </summary>
        void SaveSetting(string name, params string[] values);

        /// <summary>
        /// Saves setting values for the given user.
        /// </summary>
        void SaveSetting(string name, User user, params string[] values);
    }
}
