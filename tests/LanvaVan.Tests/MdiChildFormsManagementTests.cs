/*
 * Tests the plugin that manages MDI child windows, using a real main window that is shown once per
 * test class. MainWindowFixture resets the settings, starts the kernel with the host and plugin
 * assemblies, and shows FormMain. Each test opens forms through Open<T> and drives them through
 * the window list, its context menu, the Ctrl+Shift+W key on a form, and the plugin's
 * GetAll/CloseAll. Dispose closes every FormStandard through the plugin, so each test starts with
 * no managed windows.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Host;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.MelnoFen.MdiChildFormsManagement;
using LanvaVan.MelnoFen.MdiChildFormsManagement.Properties;
using MelnoFen.Kernel.Classes;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> The program's plugins with part 002 on a shown main window, started once: the plugin listens to a static event. </summary>
    public class MainWindowFixture : IDisposable
    {
        public MainWindowFixture()
        {
            // Resetting before the kernel starts means no dock choice saved by an earlier run
            // decides how the test forms open.
            Settings.Default.Reset();
            FormMain = new FormMain();
            // The kernel loads plugins from these two assemblies: the host program and the window
            // management plugin.
            Kernel = Program.Start(FormMain, new[] { typeof(Program).Assembly, typeof(PluginMdiChildFormsManagement).Assembly });
            FormMain.Show();
        }

        public FormMain FormMain { get; }

        public MicroKernel Kernel { get; }

        /// <summary>
        /// Closes the window and then stops the kernel, the reverse of the start-up order.
        /// </summary>
        public void Dispose()
        {
            FormMain.Close();
            Kernel.Stop();
        }
    }

    public class MdiChildFormsManagementTests : IClassFixture<MainWindowFixture>, IDisposable
    {
        /// <summary>
        /// Press calls the protected OnKeyDown directly, so the form's key handling runs without
        /// focus or a message loop.
        /// </summary>
        public class TestForm : FormStandard
        {
            public void Press(Keys keys) => OnKeyDown(new KeyEventArgs(keys));
        }

        /// <summary>
        /// FormA and FormB are separate classes so that the per-class settings, keyed by the full
        /// type name, and the type filter of GetAll can be told apart.
        /// </summary>
        public class FormA : TestForm
        {
        }

        public class FormB : TestForm
        {
        }

        private readonly MainWindowFixture _program;
        private readonly IPluginMdiChildFormsManagement _management;

        public MdiChildFormsManagementTests(MainWindowFixture program)
        {
            _program = program;
            // The plugin comes from the shared kernel each time xUnit builds a new instance for a
            // test.
            _management = program.Kernel.GetPlugin<IPluginMdiChildFormsManagement>();
        }

        public void Dispose()
        {
            // Closes forms of every FormStandard subtype, so windows opened by one test are gone
            // from the next test's list and from GetAll.
            _management.CloseAll<FormStandard>();
        }

        /// <summary> Opens the form as the program's form functions do. </summary>
        private T Open<T>(string text) where T : FormStandard, new()
        {
            var form = new T { Text = text };
            // ShowAsMdiChild decides between docked, with FormMain as parent, and a free top-level
            // form, with a null parent.
            form.MdiParent = form.ShowAsMdiChild ? _program.FormMain : null;
            form.Show();
            return form;
        }

        private ListView OpenWindowList()
        {
            // Single throws unless exactly one menu item carries this text, so a renamed or
            // duplicated entry fails the test here.
            var windows = _program.FormMain.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Fenster");
            var entry = windows.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Fenster / Formulare");
            Assert.Equal(Keys.F12, entry.ShortcutKeys);
            entry.PerformClick();
            // While the list window is open, its menu entry is disabled, so a second F12 cannot
            // open another list.
            Assert.False(entry.Enabled);
            // Returns the only ListView of the only open FormManagement.
            return Application.OpenForms.OfType<FormManagement>().Single().Controls.OfType<ListView>().Single();
        }

        private static void Click(ListView list, string menuItem)
        {
            // Finds the context menu item of the list by its exact text and clicks it.
            list.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == menuItem).PerformClick();
        }

        [Fact]
        public void WindowListShowsTheOpenWindowsActivatesTheSelectedOneAndReordersByDragging()
        {
            // The forms are opened in the order A, B, C, which is the order the list must show.
            var forms = new FormStandard[] { Open<FormA>("A"), Open<FormA>("B"), Open<FormB>("C") };

            var list = OpenWindowList();
            Assert.Equal(new[] { "A", "B", "C" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

            list.Items[1].Selected = true;
            // Selecting an item in the list activates its form as the active MDI child.
            Assert.Same(forms[1], _program.FormMain.ActiveMdiChild);

            // A dropped on C lands behind it.
            var target = list.PointToScreen(list.GetItemRect(2).Location + new Size(2, 2));
            // OnDragDrop is protected on Control, so reflection raises the drop without a real
            // mouse drag. The point inside item C is offset by 2,2 and converted to screen
            // coordinates, as DragEventArgs expects.
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[]
            {
                new DragEventArgs(new DataObject(list.Items[0]), 0, target.X, target.Y, DragDropEffects.Move, DragDropEffects.Move)
            });
            // Dropping A on C moves A behind C, leaving B, C, A.
            Assert.Equal(new[] { "B", "C", "A" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void WindowListClosesTheSelectedWindowOrAllWindows()
        {
            var forms = new FormStandard[] { Open<FormA>("A"), Open<FormA>("B"), Open<FormB>("C") };
            var list = OpenWindowList();

            list.Items[1].Selected = true;
            // Closing the selected window disposes B and removes its row, while A and C stay
            // listed.
            Click(list, "Fenster schließen...");
            Assert.True(forms[1].IsDisposed);
            Assert.Equal(new[] { "A", "C" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));

            // Closing all windows disposes every form, closes the list window itself, and leaves
            // nothing for the plugin to report.
            Click(list, "Alle Fenster schließen...");
            Assert.All(forms, f => Assert.True(f.IsDisposed));
            Assert.Empty(Application.OpenForms.OfType<FormManagement>());
            Assert.Empty(_management.GetAll<FormStandard>());
        }

        [Fact]
        public void CtrlShiftWDocksOrUndocksAndTheChoiceIsKeptPerFormClass()
        {
            var docked = Open<FormA>("A");
            // FormA opened docked, so the key undocks it and clears its MDI parent.
            docked.Press(Keys.Control | Keys.Shift | Keys.W);
            Assert.Null(docked.MdiParent);
            docked.Bounds = new Rectangle(40, 40, 300, 200);
            // After moving the form and pumping messages, the undocked form must still be a
            // visible top-level window that the plugin still lists.
            Application.DoEvents();
            Assert.True(docked.Visible && docked.TopLevel);
            Assert.Equal(new[] { docked }, _management.GetAll<FormA>());
            // Reload rereads the saved settings, so the check proves the choice was saved and not
            // only held in memory.
            Settings.Default.Reload();
            Assert.False(Settings.Default.MdiChildStateStorage[typeof(FormA).FullName]);

            // FormB is created without Open, so it has no parent before the key is pressed, and
            // the key docks it.
            var free = new FormB();
            free.Press(Keys.Control | Keys.Shift | Keys.W);
            Assert.Same(_program.FormMain, free.MdiParent);
            // The docked size is two thirds of the main window's client area, divided before
            // multiplying. A client width of 1000 gives 1000 / 3 * 2 = 666.
            Assert.Equal(new Size(_program.FormMain.ClientSize.Width / 3 * 2, _program.FormMain.ClientSize.Height / 3 * 2), free.Size);
            Settings.Default.Reload();
            // Each class keeps its own entry: FormA stays undocked while FormB is saved as docked.
            Assert.False(Settings.Default.MdiChildStateStorage[typeof(FormA).FullName]);
            Assert.True(Settings.Default.MdiChildStateStorage[typeof(FormB).FullName]);
            // Disposed here because this test created it directly rather than through Open.
            free.Dispose();
        }

        [Fact]
        public void OnASingleScreenAFormStoredAsUndockedOpensDocked()
        {
            // The test depends on a single screen; with several screens the stored undocked choice
            // would not be overridden.
            Assert.False(Screen.AllScreens.AreMultiple());
            // The undocked choice is set in memory only, and Open reads it from there.
            Settings.Default.MdiChildStateStorage[typeof(FormB).FullName] = false;

            var form = Open<FormB>("B");

            Assert.Same(_program.FormMain, form.MdiParent);
            Assert.Equal(_program.FormMain.ClientSize.Width / 3 * 2, form.Width);
            // Opening docked on one screen also overwrites the stored choice with docked.
            Assert.True(Settings.Default.MdiChildStateStorage[typeof(FormB).FullName]);
        }

        [Fact]
        public void OtherPluginsGetAndCloseTheOpenWindowsOfAType()
        {
            var a1 = Open<FormA>("A1");
            var a2 = Open<FormA>("A2");
            var b = Open<FormB>("B");

            // GetAll filters by type and keeps opening order, so the FormB window is left out.
            Assert.Equal(new[] { a1, a2 }, _management.GetAll<FormA>());
            Assert.Equal(3, _management.GetAll<FormStandard>().Count());

            // CloseAll of a subtype disposes only windows of that type, and B stays open.
            _management.CloseAll<FormA>();

            Assert.True(a1.IsDisposed && a2.IsDisposed);
            Assert.Equal(new FormStandard[] { b }, _management.GetAll<FormStandard>());
        }
    }
}
