/*
 * A document type whose default flag is fixed in the constructor and never changes; number, name
 * and description come from the base class.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Belegart. </summary>
    public class DocumentType : NumberNameDescriptionObject<NumberNameDescriptionData>, IDocumentType
    {
        public DocumentType(bool isDefault)
        {
            IsDefault = isDefault;
        }

        public bool IsDefault { get; }
    }
}
