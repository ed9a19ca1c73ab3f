/*
 * Enumerates tag value formats with explicit values zero through four.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public enum TagFormat
    {
        Text = 0,
        Date = 1,
        Currency = 2,
        Integer = 3,
        Percent = 4
    }
}
