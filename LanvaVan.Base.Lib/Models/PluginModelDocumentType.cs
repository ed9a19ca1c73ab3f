/*
 * Maps document types to and from stored rows: number, name and description, plus a default flag
 * that is stored as text and read back with bool.Parse, which throws on other text.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    public class PluginModelDocumentType : PluginModelStored<DocumentType>
    {
        public PluginModelDocumentType()
            : base("document_type", null, "number:text", "name:text", "description:text", "is_default:text")
        {
        }

        protected override DocumentType RowToObject()
        {
            var type = new DocumentType(bool.Parse(Text("is_default")));
            type.Add(ReadNumberNameDescription());
            return type;
        }

        protected override object[] ObjectToInsertParams(DocumentType type) => new object[] { type.Number, type.Name, type.Description, type.IsDefault };
    }
}
