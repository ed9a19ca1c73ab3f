using System.Drawing;

namespace LanvaVan.MelnoFen.Lib
{
    public static class Constants
    {
        /// <summary> Hintergrund der Listenzeilen mit geradem Index. </summary>
        public static readonly Color ColorAlternateViewItemIndexEven = Color.White;

        /// <summary> Hintergrund der Listenzeilen mit ungeradem Index. </summary>
        public static readonly Color ColorAlternateViewItemIndexOdd = Color.FromArgb(240, 244, 250);

        /// <summary> Hintergrund der Zeilen offener Posten in Auswertungen. </summary>
        public static readonly Color ColorOpenItem = Color.FromArgb(226, 239, 218);
    }
}
