using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Gemeinsame Basis der Konten: Kontoart und versionierte Kontodaten. </summary>
    public abstract class Account : NumberNameDescriptionObject<AccountData>, IAccount
    {
        protected Account(IAccountType type)
        {
            Type = type;
        }

        public IAccountType Type { get; }

        public AccountDegree Degree => Type.Degree;

        public bool IsLocked => FromLastData(d => d.IsLocked, false);
    }
}
