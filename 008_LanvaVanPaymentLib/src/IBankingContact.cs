using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Ein Bankkontakt (Zugang zur Bank) eines Mandanten, dessen Daten als Verlauf gespeichert werden.
    /// </summary>
    public interface IBankingContact : IUserDeletableObject
    {
    }
}
