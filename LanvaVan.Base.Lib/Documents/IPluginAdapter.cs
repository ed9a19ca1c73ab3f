using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Documents.Lib
{
    /// <summary>
    /// Ein Adapter für Belege und ihre Ordner: der Standard-Adapter (IsDefault) hält sie in der
    /// Datenbank, ein externer Adapter verbindet zu einem Dokumentenserver.
    /// </summary>
    public interface IPluginAdapter : IPlugin
    {
        bool IsDefault { get; }

        string Name { get; }

        /// <summary> Speichert den Beleg mit seinem Inhalt und gibt seine neue Id zurück; progress erhält Schritt und Schrittzahl. </summary>
        Task<int> Create(DocumentInfo document, byte[] data, Func<int, int, bool> progress);

        Task Create(Folder folder);

        Task DeleteDocument(DocumentInfo document);

        Task<bool> DeleteFolder(Folder folder);

        Task<bool> ExportLookup(INumberNameDescriptionObject[] toExport, string tagLookup);

        Task<byte[]> GetDocument(DocumentInfo document, Func<int, int> progress);

        /// <summary> Der Beleg mit der Id oder, ist idExternalDms gegeben, der Beleg des Dokumentenservers; null, wenn es ihn nicht gibt. </summary>
        Task<DocumentInfo> GetDocumentInfo(int id, int? idExternalDms);

        Task<List<DocumentInfo>> GetDocumentInfos();

        DocumentInfo[] GetDocumentInfosSimpleSynchron();

        DocumentInfo[] GetDocumentInfosSimpleSynchronWhereIdGreaterThan(int id);

        /// <summary> Die Belege, die der Dokumentenserver zur Übergabe an LanvaVan bereithält. </summary>
        Task<DocumentInfoResult> GetDocumentInfosReadyToTransferToLanvaVan();

        Task<DocumentInfoResult> GetDocumentInfos(int folder);

        Task<List<Folder>> GetFolders();

        Task Update(params Folder[] folders);

        Task Update(params DocumentInfo[] documents);

        /// <summary> Meldet dem Dokumentenserver den Beleg als übergeben und gebucht unter der Journalnummer. </summary>
        Task SetStatusTransferredAndBookedInExternalDms(int id, string journalNumber);

        Task SetStatusBookedInExternalDms(int id, string journalNumber);

        Task SetStatusCancelledInExternalDms(int id);

        /// <summary> Gibt an, ob schon ein Beleg mit dem Hashwert gespeichert ist. </summary>
        Task<bool> ExistsHash(string hash);
    }
}
