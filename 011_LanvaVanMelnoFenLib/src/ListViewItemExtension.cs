using System;
using System.Windows.Forms;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Class holding extensinos for <see cref="ListViewItem"/>
    /// </summary>
    public static class ListViewItemExtension
    {

        /// <summary>
        /// Sets the alternate color of <see cref="System.Windows.Forms.Control.BackColor"/>.
        /// </summary>
        /// <param name="listViewItem">The <see cref="ListViewItem"/> to set <see cref="System.Windows.Forms.Control.BackColor"/> for.</param>
        /// <param name="itemIndex">Index of the item.</param>
        public static void SetAlternateColor(this ListViewItem listViewItem, int itemIndex)
        {
            // Even indices get the even color. A negative odd index yields -1 from % and gets the
            // odd color.
            var color = itemIndex % 2 == 0 ? Constants.ColorAlternateViewItemIndexEven : Constants.ColorAlternateViewItemIndexOdd;

            // The assignment is skipped when the color already matches, so repeated calls leave
            // the item untouched.
            if (listViewItem.BackColor != color)
            {
                listViewItem.BackColor = color;
            }
        }
    }
}
