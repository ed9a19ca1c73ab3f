namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Kontoart für Hauptkonten. </summary>
    public interface IMainAccountType : IAccountType
    {
        /// <summary> Die Konten dieser Art führen offene Posten. </summary>
        bool OpenItem { get; }

        /// <summary> Die Kontoart der offenen Posten dieser Art. </summary>
        IAccountType OpenItemAccountType { get; }
    }
}
