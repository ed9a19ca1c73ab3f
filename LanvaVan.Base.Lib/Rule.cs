namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Regel, die einen offenen Posten einem Hauptkonto zuordnet. </summary>
    public class Rule
    {
        public Rule(RuleType type, IMainAccount mainAccount, IOpenItemAccount openItem)
        {
            Type = type;
            MainAccount = mainAccount;
            OpenItem = openItem;
        }

        public RuleType Type { get; }

        public IMainAccount MainAccount { get; }

        public IOpenItemAccount OpenItem { get; }
    }
}
