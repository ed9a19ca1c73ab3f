namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Kontoart für interne Konten. </summary>
    public class InternalAccountType : AccountType, IInternalAccountType
    {
        public InternalAccountType(IMandatoryClient mandatoryClient, IAccountType main)
            : base(mandatoryClient, AccountDegree.Internal, main)
        {
        }
    }
}
