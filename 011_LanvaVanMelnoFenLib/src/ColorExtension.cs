using System.Drawing;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary> Farben zum Hervorheben von Zeilen, aus der Grundfarbe der Zeile gemischt. </summary>
    public static class ColorExtension
    {
        /// <summary> Rötlich: die Zeile ist noch zu berichtigen (etwa eine nicht gebuchte Bankbewegung). </summary>
        public static Color ToToCorrect(this Color color)
        {
            return Mix(color, Color.FromArgb(255, 200, 200));
        }

        /// <summary> Bläulich: die Zeile zeigt etwas noch nicht Gespeichertes (etwa eine offene Zahlungsanweisung). </summary>
        public static Color ToDynamic(this Color color)
        {
            return Mix(color, Color.FromArgb(200, 220, 255));
        }

        private static Color Mix(Color color, Color tint)
        {
            return Color.FromArgb((color.R + tint.R) / 2, (color.G + tint.G) / 2, (color.B + tint.B) / 2);
        }
    }
}
