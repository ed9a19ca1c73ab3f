/*
 * Builds context menus for selections of accounting circles of client 1000 and checks which entry
 * captions appear for drafts, booked circles and circles booking a locked account. The last test
 * opens the management window, selects the client in its tree and reads the rows of its virtual
 * list. All tests read the database that the class fixture builds once for the class.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> The [ContextFunction]s of parts 009 and 010 in a context menu, and the management window with 010's panes. </summary>
    public class ContextFunctionTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _db;

        public ContextFunctionTests(DatabaseFixture db)
        {
            _db = db;
        }

        private AccountingCircle[] Circles()
        {
            var client = _db.Get<IPluginModelFacade>().GetAvailable<IMandatoryClient>().Single(c => c.Number == "1000");
            return _db.Get<IPluginTransactionDataFacade>().GetAccountingCircles(new QueryByDateFieldParameter(client)).ToArray();
        }

        private static string[] Entries(params AccountingCircle[] selection)
        {
            // Each call gets a new context and menu strip, so no entries carry over from an
            // earlier selection; only menu items are read, so separators and other strip items are
            // left out.
            var context = new Context { ToolStrip = new ContextMenuStrip() };
            context.SetRange(selection);
            return context.ToolStrip.Items.OfType<ToolStripMenuItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void DeleteEntryIsOfferedForDraftsOnlyWithSingularOrPluralCaption()
        {
            var drafts = Circles().Where(c => c.IsDraft()).ToArray();
            // A persisted circle that books no locked account, mixed with a draft below, must
            // remove the delete entry.
            var booked = Circles().First(c => c.IsPersisted && !c.BooksAnyLockedAccount);

            Assert.Contains("Entwurf löschen", Entries(drafts[0]));
            // The plural caption needs more than one draft in the test data.
            Assert.Contains("Entwürfe löschen", Entries(drafts));
            Assert.DoesNotContain(Entries(drafts[0], booked), e => e.Contains("löschen"));
        }

        [Fact]
        public void LockedAccountsEntryIsOfferedOnlyForCirclesBookingALockedAccount()
        {
            var locked = Circles().First(c => c.BooksAnyLockedAccount);
            var unlocked = Circles().First(c => !c.BooksAnyLockedAccount);

            Assert.Contains("Gesperrte Konten drucken", Entries(locked));
            Assert.DoesNotContain("Gesperrte Konten drucken", Entries(unlocked));
        }

        [Fact]
        public void ManagementWindowShowsTheLockedAccountsOfTheSelectedClient()
        {
            // The main window is shown first so that the management window opens as one of its MDI
            // children; Last takes the newest one if an earlier one is still open.
            _db.Get<IPluginMdi>().MdiParent.Show();
            _db.Get<PluginManagement>().Call(null);
            var form = _db.Get<IPluginMdi>().MdiParent.MdiChildren.OfType<FormExplorer>().Last();
            var tree = Controls(form).OfType<TreeView>().Single();

            // Selecting the client's node is what fills the list read below.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text.StartsWith("1000"));

            var list = Controls(form).OfType<ListView>().Single();
            // The list is virtual, so rows are read by index up to VirtualListSize; the second
            // column must hold exactly KR and 70002, in that order.
            Assert.Equal(new[] { "KR", "70002" }, Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i].SubItems[1].Text));
            // Closing the form keeps it out of the MDI children that later tests search.
            form.Close();
        }

        /// <summary>
        /// Walks the control tree depth first, each control before its children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Controls(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }
    }
}
