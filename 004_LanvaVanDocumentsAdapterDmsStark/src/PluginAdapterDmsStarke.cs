using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using LanvaVan.Documents.Lib;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaVan.Documents.AdapterDmsStarke
{
    /// <summary>
    /// Der Adapter zum externen Dokumentenserver: meldet sich je Aufruf an, ruft die Adressen des
    /// <see cref="UriBuilder"/> auf, liest die Antworten und meldet sich wieder ab. Adresse, Produkt,
    /// Mandant, Anmeldename und Passwort sind Einstellungen "LanvaVan.Documents.ExternalDms.*".
    /// Die Daten der übernommenen Belege und die Ordner hält der Standard-Adapter, der bei
    /// "LanvaVan.Documents.ExternalDms" = "1" keinen Inhalt speichert.
    /// </summary>
    public sealed class PluginAdapterDmsStarke : Plugin, IPluginAdapter
    {
        /// <summary>
        /// GetSetting puts this prefix before every name, so "BaseUri" reads
        /// "LanvaVan.Documents.ExternalDms.BaseUri".
        /// </summary>
        private const string _SETTING = "LanvaVan.Documents.ExternalDms.";

        /// <summary> Die Treffer einer Suche werden in Seiten dieser Größe geholt. </summary>
        private const int _PAGE_SIZE = 50;

        /// <summary>
        /// Die Werte des Übergabestatus (Index 10020) in der Auswahlliste des Dokumentenservers:
        /// 0 "bereit zur Übergabe", 1 "übergeben", 2 "storniert".
        /// </summary>
        private const int _STATUS_TRANSFERRED = 1;

        private const int _STATUS_CANCELLED = 2;

        /// <summary> Der Finanzbuchungsstatus (Index 10019) "Rechnung gebucht". </summary>
        private static readonly int _statusBooked = Array.IndexOf(Constants.CaptionStatusFinancialAccounting, "Rechnung gebucht");

        /// <summary> Der Server schreibt Datum und Betrag deutsch, etwa "31.12.2025" und "1.234,50", gleich welche Kultur hier gilt. </summary>
        private static readonly CultureInfo _german = CultureInfo.GetCultureInfo("de-DE");

        public bool IsDefault => false;

        public string Name => "DmsStarke";

        [Requirement]
        public IPluginAdapterLanvaVan PluginAdapterLanvaVan { get; set; }

        [Requirement]
        public IPluginSettingsManagement PluginSettingsManagement { get; set; }

        /// <summary>
        /// From here through ExistsHash, each member passes its arguments unchanged to the standard
        /// adapter; none of them contacts the document server.
        /// </summary>
        public Task<int> Create(DocumentInfo document, byte[] data, Func<int, int, bool> progress) => PluginAdapterLanvaVan.Create(document, data, progress);

        public Task Create(Folder folder) => PluginAdapterLanvaVan.Create(folder);

        public Task DeleteDocument(DocumentInfo document) => PluginAdapterLanvaVan.DeleteDocument(document);

        public Task<bool> DeleteFolder(Folder folder) => PluginAdapterLanvaVan.DeleteFolder(folder);

        public Task<List<DocumentInfo>> GetDocumentInfos() => PluginAdapterLanvaVan.GetDocumentInfos();

        public DocumentInfo[] GetDocumentInfosSimpleSynchron() => PluginAdapterLanvaVan.GetDocumentInfosSimpleSynchron();

        public DocumentInfo[] GetDocumentInfosSimpleSynchronWhereIdGreaterThan(int id) => PluginAdapterLanvaVan.GetDocumentInfosSimpleSynchronWhereIdGreaterThan(id);

        public Task<DocumentInfoResult> GetDocumentInfos(int folder) => PluginAdapterLanvaVan.GetDocumentInfos(folder);

        public Task<List<Folder>> GetFolders() => PluginAdapterLanvaVan.GetFolders();

        public Task Update(params Folder[] folders) => PluginAdapterLanvaVan.Update(folders);

        public Task Update(params DocumentInfo[] documents) => PluginAdapterLanvaVan.Update(documents);

        public Task<bool> ExistsHash(string hash) => PluginAdapterLanvaVan.ExistsHash(hash);

        /// <summary> Die Id der Auswahlliste ist die Einstellung "LanvaVan.Documents.ExternalDms.LookupId.{tagLookup}". </summary>
        public Task<bool> ExportLookup(INumberNameDescriptionObject[] toExport, string tagLookup)
        {
            // int.Parse runs before the task is created, so a setting that is not a whole number
            // throws straight to the caller instead of inside the task.
            var lookupId = int.Parse(GetSetting("LookupId." + tagLookup));
            // Read throws on a server error, so the task fails with that exception rather than
            // returning false.
            return Task<bool>.Factory.StartNew(() => Call((builder, client) => Read<JObject>(client.DownloadString(builder.GetUriSetLookup(toExport, lookupId))) != null));
        }

        /// <summary> Ein Beleg ohne Id des Dokumentenservers liegt beim Standard-Adapter. </summary>
        public Task<byte[]> GetDocument(DocumentInfo document, Func<int, int> progress)
        {
            Condition.ArgumentIsNotNull(document, "document");
            if (document.IdExternalDms == null)
            {
                return PluginAdapterLanvaVan.GetDocument(document, progress);
            }
            // The downloaded bytes are returned as they arrive; unlike the JSON calls, they do not
            // go through Read.
            return Task<byte[]>.Factory.StartNew(() => Call((builder, client) => client.DownloadData(builder.GetUriDocumentDownload(document.IdExternalDms.Value))));
        }

        public Task<DocumentInfo> GetDocumentInfo(int id, int? idExternalDms)
        {
            // Without an external id the standard adapter answers; the local id goes along and the
            // external id stays null.
            if (idExternalDms == null)
            {
                return PluginAdapterLanvaVan.GetDocumentInfo(id, null);
            }
            // Only the indexes are fetched. The returned info takes its local id from the caller
            // and its external id, size and index values from the server.
            return Task<DocumentInfo>.Factory.StartNew(() => Call((builder, client) =>
                ToDocumentInfo(id, Read<JsonResult.RootDocumentInfoResult>(client.DownloadString(builder.GetUriDocumentInfoOnlyIndexes(idExternalDms.Value))).DocumentInfo)));
        }

        /// <summary> Die Suche liefert die Anzahl der Treffer mit ihrer ersten Seite; die weiteren Seiten kommen aus dem Suchergebnis der Sitzung. </summary>
        public Task<DocumentInfoResult> GetDocumentInfosReadyToTransferToLanvaVan()
        {
            return Task<DocumentInfoResult>.Factory.StartNew(() => Call((builder, client) =>
            {
                var search = Read<JsonResult.RootSearchResult>(client.DownloadString(builder.GetUriDocumentsReadyToTransferToLanvaVan())).SearchResult;
                // A search without hits may deliver no list at all; that counts as empty.
                var found = (search.DocumentSearchInfos ?? new JsonResult.DocumentSearchInfo[0]).ToList();
                // Each request asks for the next page, starting at the number of hits held so far.
                // With 120 hits and a first page of 50, the requests are (50, 50) and (100, 50);
                // the second brings 20, and at 120 the loop ends.
                while (found.Count < search.MaxCountDocument)
                {
                    var page = Read<JsonResult.RootSearchResult>(client.DownloadString(builder.GetUriSearchResult(found.Count, _PAGE_SIZE))).SearchResult.DocumentSearchInfos;
                    // An empty page ends the loop even when fewer hits than reported have arrived.
                    // Without this check, a server that reports more hits than it delivers would
                    // be asked forever.
                    if (page == null || page.Length == 0)
                    {
                        break;
                    }
                    found.AddRange(page);
                }
                // The total is the reported count, so it can be larger than the array when the
                // loop stopped on an empty page.
                return new DocumentInfoResult(found.Select(ToDocumentInfo).ToArray(), search.MaxCountDocument);
            }));
        }

        public Task SetStatusTransferredAndBookedInExternalDms(int id, string journalNumber)
        {
            // One request writes the journal number, the booked status and the transfer status
            // "übergeben", in the order of the indexes in the builder method's name.
            return Set(builder => builder.GetUriSetDocumentIndex10014_10019_10020To(id, journalNumber, _statusBooked, _STATUS_TRANSFERRED));
        }

        public Task SetStatusBookedInExternalDms(int id, string journalNumber)
        {
            return Set(builder => builder.GetUriSetDocumentIndex10014_10019To(id, journalNumber, _statusBooked));
        }

        public Task SetStatusCancelledInExternalDms(int id)
        {
            return Set(builder => builder.GetUriSetDocumentIndex10020To(id, _STATUS_CANCELLED));
        }

        private Task Set(Func<UriBuilder, string> uri)
        {
            // The parsed answer is discarded; Read is called only so that a server error makes the
            // returned task fail.
            return Task.Factory.StartNew(() => Call((builder, client) => Read<JObject>(client.DownloadString(uri(builder)))));
        }

        /// <summary> Meldet sich an, führt den Aufruf in der Sitzung aus und meldet sich wieder ab. </summary>
        private T Call<T>(Func<UriBuilder, WebClient, T> call)
        {
            // Settings are read anew on every call, so a changed address, product or client
            // applies from the next request on.
            var builder = new UriBuilder(new UriSetup(GetSetting("BaseUri"), GetSetting("ProductId"), GetSetting("ClientName")));
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // Every operation logs in on its own. A refused login throws from Read before any
                // session exists, so no logout is attempted.
                var login = Read<JsonResult.LoginResult>(client.DownloadString(builder.GetUriLoginNoMeta(GetSetting("Login"), GetSetting("Password"))));
                // The session id of the first user entry is kept on the builder, which both the
                // operation and the logout use.
                builder.SessionId = login.User[0].SessionId;
                try
                {
                    return call(builder, client);
                }
                finally
                {
                    // The finally block logs out even when the operation throws. The logout answer
                    // is not checked, and an exception thrown here would replace one from the
                    // operation.
                    client.DownloadString(builder.GetUriLogout());
                }
            }
        }

        private string GetSetting(string name)
        {
            return PluginSettingsManagement.GetValue(_SETTING + name);
        }

        /// <summary> Liest die Antwort; meldet der Server einen Fehler (code ungleich 0), wird er zur Ausnahme. </summary>
        private static T Read<T>(string json)
        {
            // The text is parsed twice: first as a JObject to inspect "response", then as a whole
            // into T. A missing "response" counts as an error with an empty message.
            var response = JObject.Parse(json)["response"]?.ToObject<JsonResult.Response>();
            if (response == null || response.Code != 0)
            {
                throw new InvalidOperationException("Der Dokumentenserver meldet einen Fehler: " + response?.Message);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }

        private static DocumentInfo ToDocumentInfo(JsonResult.DocumentSearchInfo document)
        {
            // A search hit carries its values by caption. Its accounting date doubles as the
            // document date, and local id, name and size stay unset.
            var date = ToDate(document.GetValueFromCaption(Constants.IndexCaptionAccountingDate));
            return new DocumentInfo
            {
                IdExternalDms = document.Id,
                AccountingDate = date,
                DocumentDate = date,
                DocumentNumber = document.GetValueFromCaption(Constants.IndexCaptionDocumentNumber),
                AmountGross = ToAmount(document.GetValueFromCaption(Constants.IndexCaptionAmountGross)),
                AccountingText = document.GetValueFromCaption(Constants.IndexCaptionAccountingText),
                AccountingHint = ToHint(document.GetValueFromCaption(Constants.IndexCaptionDelivererNumber), document.GetValueFromCaption(Constants.IndexCaptionDelivererName),
                                        document.GetValueFromCaption(Constants.IndexCaptionCostCenterNumber))
            };
        }

        private static DocumentInfo ToDocumentInfo(int id, JsonResult.DocumentInfo document)
        {
            // The full info carries its values by index number. Cost centers come as an array and
            // are joined with ", ", for example "100, 200".
            var date = ToDate(document.GetValueFromIndexAsString(Constants.IndexAccountingDate));
            return new DocumentInfo
            {
                Id = id,
                IdExternalDms = document.Id,
                Size = document.FileSize,
                Name = document.GetValueFromIndexAsString(Constants.IndexDocumentName),
                AccountingDate = date,
                DocumentDate = date,
                DocumentNumber = document.GetValueFromIndexAsString(Constants.IndexDocumentNumber),
                AmountGross = ToAmount(document.GetValueFromIndexAsString(Constants.IndexAmountGross)),
                AccountingText = document.GetValueFromIndexAsString(Constants.IndexAccountingText),
                AccountingHint = ToHint(document.GetValueFromIndexAsString(Constants.IndexDelivererNumber), document.GetValueFromIndexAsString(Constants.IndexDelivererName),
                                        string.Join(", ", document.GetValueFromIndexAsAsStringArray(Constants.IndexCostCenterNumber, Constants.SubIndexCostCenterNumber)))
            };
        }

        /// <summary> Lieferant und Kostenstellen als Buchungshinweis, etwa "Lieferantennummer: 70001; Lieferant: Stadtwerke; Kostenstelle: 100"; leere Angaben entfallen. </summary>
        private static string ToHint(string delivererNumber, string delivererName, string costCenters)
        {
            // When all three values are empty, the hint is an empty string.
            return string.Join("; ", new[]
            {
                Tuple.Create(Constants.IndexCaptionDelivererNumber, delivererNumber),
                Tuple.Create(Constants.IndexCaptionDelivererName, delivererName),
                Tuple.Create(Constants.IndexCaptionCostCenterNumber, costCenters)
            }.Where(t => !string.IsNullOrEmpty(t.Item2)).Select(t => t.Item1 + ": " + t.Item2));
        }

        private static DateTime? ToDate(string value)
        {
            // An empty or unreadable date gives null rather than an error.
            return DateTime.TryParse(value, _german, DateTimeStyles.None, out var date) ? date : (DateTime?)null;
        }

        private static decimal ToAmount(string value)
        {
            // NumberStyles.Number allows the thousands point and a sign, so "1.234,50" reads as
            // 1234.50. Anything unreadable becomes 0, which looks the same as a real zero amount.
            return decimal.TryParse(value, NumberStyles.Number, _german, out var amount) ? amount : decimal.Zero;
        }
    }
}
