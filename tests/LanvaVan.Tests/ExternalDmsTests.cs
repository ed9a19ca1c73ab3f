/*
 * Tests the non-default IPluginAdapter and the account-type export against the document server
 * that ExternalDmsFixture runs, and checks the results in the JSON files the server keeps in its
 * folder. Export builds a context menu for one account type and returns its export entry; clicking
 * it sends the accounts, and Lookup reads what arrived. The adapter facts fetch the ready
 * documents, take one over into a new folder and set its status. These changes stay in the
 * server's folder for the rest of the class.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.Documents.Lib;
using LanvaVan.MelnoFen.Lib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> Parts 004 and 003: the program's external adapter and the account export against the stand-in of the document server. </summary>
    public class ExternalDmsTests : IClassFixture<ExternalDmsFixture>
    {
        private readonly ExternalDmsFixture _dms;
        private readonly IPluginAdapter _adapter;

        public ExternalDmsTests(ExternalDmsFixture dms)
        {
            _dms = dms;
            Assert.True(dms.Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
            // Exactly one adapter among the kernel's plugins may be non-default, or Single throws.
            _adapter = dms.Kernel.GetPlugins<IPluginAdapter>().Single(a => !a.IsDefault);
        }

        /// <summary> A file in which the stand-in keeps what it is sent. </summary>
        private JToken Kept(string file)
        {
            // Comments in the kept JSON are skipped while parsing.
            return JToken.Parse(File.ReadAllText(Path.Combine(_dms.Folder, file)), new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
        }

        private IAccountType Type(string number)
        {
            // Account types are filtered to client 1000, because the facade offers the types of
            // every client.
            return _dms.Get<IPluginModelFacade>().GetAvailable<IAccountType>().Single(t => t.Number == number && t.MandatoryClient.Number == "1000");
        }

        /// <summary> The entry "Konten an das externe DMS übertragen" of the account type's context menu, or null. </summary>
        private static ToolStripMenuItem Export(IAccountType type)
        {
            // SetRange fills the new strip with the entries offered for the type. SingleOrDefault
            // gives null when no entry has the export text and throws if two do.
            var context = new Context { ToolStrip = new ContextMenuStrip() };
            context.SetRange(new[] { type });
            return context.ToolStrip.Items.OfType<ToolStripMenuItem>().SingleOrDefault(i => i.Text == "Konten an das externe DMS übertragen");
        }

        private string[] Lookup(int lookupId)
        {
            // Each importdata row becomes "number name", in the order the server stored them.
            return Kept(Path.Combine("lookups", lookupId + ".json"))["importdata"].Select(r => r["Nummer"] + " " + r["Langbezeichnung"]).ToArray();
        }

        [Fact]
        public void ExportOfKreditorenSendsTheirAccountsWithTheExplicitOnesAndTheServerHoldsExactlyThose()
        {
            Export(Type("KR")).PerformClick();

            // 70002 is locked and 70003 is not to be provided; 10001 (Debitoren) and 4900 (locked) are marked explicitly.
            Assert.Equal(new[] { "10001 Mitglied Meier", "70001 Stadtwerke" }, Lookup(1));
        }

        [Fact]
        public void ExportIsOfferedOnTaggedTypesOnlyAndSendsTheCostCentres()
        {
            // SK and DB offer no export entry, so only tagged types such as KST and KR have one.
            Assert.Null(Export(Type("SK")));
            Assert.Null(Export(Type("DB")));

            Export(Type("KST")).PerformClick();

            Assert.Equal(new[] { "100 Verwaltung" }, Lookup(2));
        }

        [Fact]
        public void ReadyDocumentsComeWithTheirFieldsThePdfByteForByteAndASetStatusIsKept()
        {
            // Result blocks until the adapter's task ends.
            var ready = _adapter.GetDocumentInfosReadyToTransferToLanvaVan().Result;

            Assert.Equal(new int?[] { 4711, 4712, 4713 }, ready.Documents.Select(d => d.IdExternalDms));
            var first = ready.Documents[0];
            // Count must be 3, and the first document's fields must match these values.
            Assert.Equal(new object[] { 3, "RE-2026-001", "Strom Januar", 238m, new DateTime(2026, 1, 18), "Lieferantennummer: 70001; Lieferant: Stadtwerke; Kostenstelle: 100" },
                         new object[] { ready.Count, first.DocumentNumber, first.AccountingText, first.AmountGross, first.AccountingDate, first.AccountingHint });
            // Taken over, the document keeps only its data in LanvaVan; its PDF stays on the server.
            var folder = new Folder { Name = "Aus dem DMS" };
            // Create gives the folder its Id. The document is then created with an empty byte
            // array, yet GetDocument below returns the server's 4711.pdf byte for byte.
            _adapter.Create(folder).Wait();
            first.Folder = folder.Id;
            first.Hash = "dms-4711";
            var stored = _adapter.GetDocumentInfo(_adapter.Create(first, new byte[0], null).Result, null).Result;
            Assert.Equal(4711, stored.IdExternalDms);
            Assert.Equal(File.ReadAllBytes(Path.Combine(_dms.Folder, "documents", "4711.pdf")), _adapter.GetDocument(stored, null).Result);

            // After this call only 4712 and 4713 are still ready. The server's index for 4711 then
            // holds 8, 4 and 1 under the ids 10014, 10019 and 10020.
            _adapter.SetStatusTransferredAndBookedInExternalDms(4711, "8").Wait();

            Assert.Equal(new int?[] { 4712, 4713 }, _adapter.GetDocumentInfosReadyToTransferToLanvaVan().Result.Documents.Select(d => d.IdExternalDms));
            var index = Kept("documents.json").Single(d => (int)d["id"] == 4711)["index"];
            Assert.Equal(new[] { "8", "4", "1" }, new[] { 10014, 10019, 10020 }.Select(id => (string)index.Single(i => (int)i["id"] == id)["value"]));
        }

        [Fact]
        public void GermanDatesAndAmountsOfTheServerAreReadWhateverTheCulture()
        {
            var culture = CultureInfo.DefaultThreadCurrentCulture;
            // The default culture applies to new threads and to any thread that has not set its
            // own. The finally block restores it so that later facts are unaffected.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("en-US");
            try
            {
                var found = _adapter.GetDocumentInfosReadyToTransferToLanvaVan().Result.Documents.Single(d => d.IdExternalDms == 4712);
                var info = _adapter.GetDocumentInfo(12, 4712).Result;

                Assert.Equal(new object[] { new DateTime(2025, 12, 31), 1234.5m }, new object[] { found.AccountingDate, found.AmountGross });
                Assert.Equal(new object[] { 12, "Rechnung Bürobedarf Dezember 2025", new DateTime(2025, 12, 31), 1234.5m, "Lieferantennummer: 70002; Lieferant: Bürobedarf GmbH; Kostenstelle: 100, 200" },
                             new object[] { info.Id, info.Name, info.DocumentDate, info.AmountGross, info.AccountingHint });
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = culture;
            }
        }
    }
}
