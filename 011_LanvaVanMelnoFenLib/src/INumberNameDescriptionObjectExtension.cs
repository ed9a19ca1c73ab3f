using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Extensions for <see cref="INumberNameDescriptionObject"/>
    /// </summary>
    public static class INumberNameDescriptionObjectExtension
    {
        #region Methods

        /// <summary>
        /// Flags the changes from the control.
        /// </summary>
        /// <param name="obj">The current <see cref="INumberNameDescriptionObject"/> to update</param>
        /// <param name="control">The <see cref="ControlNumberNameDescription"/> which should be updated.</param>
        /// <returns>True if <paramref name="obj"/> or <paramref name="control"/> has been modified.</returns>
        public static bool IsNumberNameDescriptionModifiedIn(this INumberNameDescriptionObject obj, ControlNumberNameDescription control)
        {
            // All three fields are compared with no short-circuit. Any single difference marks the
            // object as modified.
            var ret = false;

            ret |= obj.Number != control.DisplayNumber;
            ret |= obj.Name != control.DisplayName;
            ret |= obj.Description != control.DisplayDescription;

            return ret;
        }

        /// <summary>
        /// Stores changed informations from the current <paramref name="obj"/> into the <see cref="ControlNumberNameDescription"/>.
        /// </summary>
        /// <param name="obj">The current <see cref="INumberNameDescriptionObject"/> to update</param>
        /// <param name="control">The <see cref="ControlNumberNameDescription"/> which should be updated.</param>
        public static void WriteNumberNameDescriptionTo(this INumberNameDescriptionObject obj, ControlNumberNameDescription control)
        {
            // Copies one way only, from the object into the control.
            control.DisplayNumber = obj.Number;
            control.DisplayName = obj.Name;
            control.DisplayDescription = obj.Description;
        }

        /// <summary>
        /// Combines the number of item with all previous by <paramref name="delimiter"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:INumberNameDescriptionObject" /> whose number should be combined.</param>
        /// <param name="previous">Function which returns previous <see cref="T:INumberNameDescriptionObject" />.</param>
        /// <param name="delimiter">String which separates each number.</param>
        /// <returns>The combined <see cref="P:INumberNameDescriptionObject.Number" /> with <paramref name="delimiter" />.</returns>
        public static string GetComposedNumber(this INumberNameDescriptionObject obj,
                                               Func<INumberNameDescriptionObject, INumberNameDescriptionObject> previous,
                                               string delimiter)
        {
            // Starts with the object's own number, then walks up through previous until it returns
            // null. A previous function that never reaches null never ends.
            var sep = new List<string>(){obj.Number};

            for (var current = previous(obj); current != null; current = previous(current))
            {
                sep.Add(current.Number);
            }

            // The list was built leaf to root. Reversing it puts the root first, so leaf 3 under 2
            // under 1 gives 1, 2, 3.
            sep.Reverse();

            return StringExtension.Concat(sep, delimiter);
        }

        #endregion
    }
}
