using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Bewertung, die eine Variante der Buchungsdaten auswählt. </summary>
    public class Assessment : NumberNameDescriptionObject<NumberNameDescriptionData>
    {
    }
}
