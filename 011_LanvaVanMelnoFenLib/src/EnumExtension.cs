using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Display texts for enum values.
    /// </summary>
    public static class EnumExtension
    {

        /// <summary>
        /// Get a Displayname from enum by a defined <see cref="DisplayAttribute"/>
        /// </summary>
        /// <param name="enum"></param>
        /// <returns></returns>
        public static string ToDisplayName(this Enum @enum)
        {
            // Falls back to the member name when no DisplayAttribute is present.
            return GetNameFromDisplayAttribute(@enum) ?? @enum.ToString();
        }

        #region Internals
        /// <summary>
        /// Get name from <see cref="DisplayAttribute"/>
        /// </summary>
        /// <param name="enum"></param>
        /// <returns></returns>
        private static string GetNameFromDisplayAttribute(Enum @enum)
        {
            // The attribute is looked up on the field whose name matches the value's ToString.
            var displayAttribute =
                (DisplayAttribute)@enum.GetType().GetField(@enum.ToString()).GetCustomAttributes(typeof(DisplayAttribute), false).SingleOrDefault();

            if (displayAttribute == null)
            {
                return null;
            }

            // GetName returns Name, or the resource string when ResourceType is set.
            return displayAttribute.GetName();

        }
        #endregion

    }
}
