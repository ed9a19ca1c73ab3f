using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace LanvaVan.MelnoFen.Lib
{

    /// <summary>
    /// Class holding extensions for <see cref="PropertyInfo"/>
    /// </summary>
    public static class PropertyInfoExtension
    {

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <returns></returns>
        public static string GetDisplayName(this PropertyInfo info)
        {
            // DisplayAttribute takes precedence over DisplayNameAttribute.
            var attr = info.GetCustomAttributes(typeof(DisplayAttribute)).OfType<DisplayAttribute>().SingleOrDefault();

            if (attr != null)
            {
                

                // A failed resource lookup in GetName gives null. A null name from
                // DisplayAttribute never falls back to DisplayNameAttribute.
                try
                {
                    return attr.GetName();
                }
                catch (Exception)
                {
                    return null;
                }


            }

            var displayNameAttribute = info.GetCustomAttributes(typeof(DisplayNameAttribute)).OfType<DisplayNameAttribute>().SingleOrDefault();

            return displayNameAttribute == null ? null : displayNameAttribute.DisplayName;
        }

        /// <summary>
        /// Try to get format for data
        /// </summary>
        /// <param name="info">Information for Property</param>
        /// <param name="format">Format String for the Property</param>
        /// <param name="formatProvider">Format Provider for the Property</param>
        /// <returns><see cref="Boolean.True"/> if <see cref="PropertyInfo"/> has Format informations; otherwise <see cref="Boolean.False"/>.</returns>
        public static bool TryGetFormat(this PropertyInfo info, out String format, out IFormatProvider formatProvider)
        {
            // Both outs are assigned first so they are defined on the false path.
            format = null;
            formatProvider = null;

            // Check if Attribute is defined.
            var attribute = info.GetCustomAttributes(typeof(DisplayFormatAttribute)).OfType<DisplayFormatAttribute>().SingleOrDefault();

            if (attribute == null)
            {
                return false;
            }

            // formatProvider is never filled, so it is null even when true is returned.
            format = attribute.DataFormatString;
            return true;
        }

        /// <summary>
        /// Try to get the value for a property.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="object"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool TryGetValue(this PropertyInfo property, object @object, out object value)
        {
            // Any exception from the getter gives false with a null value. This includes indexed
            // properties, which need index arguments.
            try
            {
                value = property.GetValue(@object, null);
                return true;
            }
            catch(Exception)
            {
                value = null;
                return false;
            }

        }
    }
}
