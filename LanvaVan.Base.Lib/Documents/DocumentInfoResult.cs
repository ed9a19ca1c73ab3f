namespace LanvaVan.Documents.Lib
{
    /// <summary> Eine Seite von Belegen mit der Anzahl aller gefundenen. </summary>
    public class DocumentInfoResult
    {
        public DocumentInfoResult(DocumentInfo[] documents, int count)
        {
            Documents = documents;
            Count = count;
        }

        public DocumentInfo[] Documents { get; }

        public int Count { get; }
    }
}
