using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Belegart. </summary>
    public interface IDocumentType : IUserDeletableObject, IDefaultObject, INumberNameDescriptionObject
    {
    }
}
