namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Hauptkonto (Sach- oder Personenkonto). </summary>
    public interface IMainAccount : IAccount
    {
        IMandatoryClient MandatoryClient { get; }

        /// <summary> Das Konto führt offene Posten. </summary>
        bool UseOpenItems { get; }

        /// <summary> Die Klasse neuer offener Posten dieses Kontos oder null. </summary>
        AccountClass OpenItemClass { get; }

        /// <summary> Die Kontoart neuer offener Posten dieses Kontos. </summary>
        IAccountType OpenItemAccountType { get; }

        Category Category { get; }
    }
}
