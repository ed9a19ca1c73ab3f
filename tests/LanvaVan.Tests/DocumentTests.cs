/*
 * Works on folders and documents through the adapter's task-based calls, waiting on each with Wait
 * or Result so that the steps run in order and ids exist before they are used. The constructor
 * logs in as admin for the test class. The second test fills a context menu with the main account
 * type KR and expects the export entry to be missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.Documents.Lib;
using LanvaVan.MelnoFen.Lib;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> Part 005: folders and documents (content in chunks) in the database through the program's default adapter. </summary>
    public class DocumentTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _db;
        private readonly IPluginAdapterLanvaVan _adapter;

        public DocumentTests(DatabaseFixture db)
        {
            _db = db;
            Assert.True(db.Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
            _adapter = db.Get<IPluginAdapterLanvaVan>();
        }

        [Fact]
        public void DocumentIsStoredReadUpdatedAndDeletedInItsFolder()
        {
            var folder = new Folder { Name = " Eingangsrechnungen " };
            _adapter.Create(folder).Wait();
            // The parent's Id is only there after its Create has finished.
            var january = new Folder { Name = "Januar", Parent = folder.Id };
            _adapter.Create(january).Wait();
            // 150000 bytes whose values wrap modulo 256 through the byte cast.
            var content = Enumerable.Range(0, 150000).Select(i => (byte)(i * 7)).ToArray();
            var steps = new List<int>();
            var document = new DocumentInfo { Size = content.Length, Hash = "hash-strom-januar", Folder = january.Id, Name = "Rechnung Stadtwerke",
                                              DocumentDate = new DateTime(2026, 1, 18), DocumentNumber = "RE-2026-001", AmountGross = 238.5m };

            // The callback records each step it is given; the assertion below expects steps 0 to 5
            // for this size.
            var id = _adapter.Create(document, content, (step, max) => { steps.Add(step); return max == 5; }).Result;

            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, steps);
            var read = _adapter.GetDocumentInfo(id, null).Result;
            // Accounting date and text were never set, so they must come back as null and an empty
            // string.
            Assert.Equal(new object[] { "Rechnung Stadtwerke", 238.5m, new DateTime(2026, 1, 18), null, "", document.UserCreation },
                         new object[] { read.Name, read.AmountGross, read.DocumentDate, read.AccountingDate, read.AccountingText, read.UserCreation });
            Assert.Equal(content, _adapter.GetDocument(read, null).Result);
            Assert.True(_adapter.ExistsHash("hash-strom-januar").Result);
            Assert.False(_adapter.ExistsHash("hash-anders").Result);

            read.AccountingText = "Strom Januar";
            _adapter.Update(read).Wait();
            folder.Name = "Rechnungen 2026";
            _adapter.Update(folder).Wait();
            Assert.Equal("Strom Januar", _adapter.GetDocumentInfo(id, null).Result.AccountingText);
            // The document must be the only one in the January folder.
            Assert.Equal(id, _adapter.GetDocumentInfos(january.Id).Result.Documents.Single().Id);
            var folders = _adapter.GetFolders().Result;
            // The rename must show, with January nested under the renamed folder.
            Assert.Equal("Januar", folders.Single(f => f.Name == "Rechnungen 2026").Folders.Single().Name);

            // Removing the document first leaves the January folder empty when it is deleted.
            _adapter.DeleteDocument(read).Wait();
            Assert.True(_adapter.DeleteFolder(january).Result);
            // After deletion the document reads as null and its hash is no longer found.
            Assert.Null(_adapter.GetDocumentInfo(id, null).Result);
            Assert.False(_adapter.ExistsHash("hash-strom-januar").Result);
            Assert.DoesNotContain(_adapter.GetFolders().Result, f => f.Id == january.Id);
        }

        [Fact]
        public void AccountExportIsNotOfferedWithoutTheExternalDocumentServer()
        {
            var context = new Context { ToolStrip = new ContextMenuStrip() };
            context.SetRange(_db.Get<IPluginModelFacade>().GetAvailable<IMainAccountType>().Where(t => t.Number == "KR"));

            // The export entry must be absent when no external document server is set up.
            Assert.DoesNotContain(context.ToolStrip.Items.OfType<ToolStripItem>(), i => i.Text == "Konten an das externe DMS übertragen");
        }
    }
}
