namespace LanvaVan.Base.Lib
{
    /// <summary> Ein Hauptkonto. </summary>
    public class MainAccount : Account, IMainAccount
    {
        public MainAccount(IAccountType type, bool useOpenItems)
            : base(type)
        {
            UseOpenItems = useOpenItems;
        }

        public IMandatoryClient MandatoryClient => Type.MandatoryClient;

        public bool UseOpenItems { get; }

        /// <summary> Eine vorgegebene Klasse gibt es nicht; neue offene Posten erhalten eine Klasse ihrer Kontoart. </summary>
        public AccountClass OpenItemClass => null;

        public IAccountType OpenItemAccountType => (Type as IMainAccountType)?.OpenItemAccountType;

        public Category Category => FromLastData(d => d.Category);
    }
}
