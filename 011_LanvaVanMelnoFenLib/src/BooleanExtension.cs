using System;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Creates a string representation for a boolean value.
	/// </summary>
	public static class BooleanExtension
	{
		/// <summary>
		/// Returns a string that represents a yes or no, depending on value.
		/// </summary>
		/// <remarks>
		/// This supports presenting boolean values to users. The display
		/// string is taken from the localized resources.
		/// </remarks>
		/// <param name="value">The boolean value.</param>
		/// <returns>Returns the display string.</returns>
		public static string ToYesNoString(this bool value)
		{
			// Both texts come from the localized resources, so the result follows the current UI
			// culture.
			return (value == false) ? Properties.Resources.DisplayNameFalse : Properties.Resources.DisplayNameTrue;
		}

		/// <summary>
		/// Gives "true" or "false", as bool.ToString returns "True" or "False" in every culture.
		/// </summary>
		public static string ToStringLower(this bool value)
		{
			return value.ToString().ToLower();
		}
	}
}
