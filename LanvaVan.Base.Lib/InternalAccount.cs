namespace LanvaVan.Base.Lib
{
    /// <summary> Ein internes Konto, etwa ein SEPA-Mandat. </summary>
    public class InternalAccount : Account, IInternalAccount
    {
        public InternalAccount(IAccountType type)
            : base(type)
        {
        }
    }
}
