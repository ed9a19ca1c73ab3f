/*
 * Checks that Program.Start turns plugins from the given assemblies into working entries in the
 * main form's menu. It also checks that PluginMainMenu rejects an entry under an undefined parent,
 * while enabling an unknown path does nothing. TestFunction counts its calls in a static field.
 */
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Host;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using Xunit;

namespace LanvaVan.Tests
{
    public class ProgramTests
    {
        public class TestFunction : PluginFunction
        {
            /// <summary>
            /// Static, so the count is shared by all instances and outlives each test; the test
            /// resets it before clicking.
            /// </summary>
            public static int Calls;

            public TestFunction()
            {
                Caption = "Testfunktion";
            }

            /// <summary>
            /// Init dereferences this property, so it must be set before Init runs.
            /// </summary>
            [Requirement]
            public IPluginMenu PluginMenu { get; set; }

            public override void Init() => PluginMenu.Register("/x_system/test", this);

            public override void Call(ArrayList context) => Calls++;
        }

        [Fact]
        public void RegisteredMenuEntryRunsItsFunctionWhenClicked()
        {
            var formMain = new FormMain();
            // The test assembly is passed along with the host's, which is how TestFunction is
            // found.
            var kernel = Program.Start(formMain, new[] { typeof(Program).Assembly, typeof(ProgramTests).Assembly });

            var system = formMain.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "System");
            var entry = system.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "Testfunktion");
            // Reset after Start, so only the click below is counted.
            TestFunction.Calls = 0;
            entry.PerformClick();

            Assert.Equal(1, TestFunction.Calls);
            // Stopped, so its plugins stop listening to the windows of later tests.
            kernel.Stop();
        }

        [Fact]
        public void MenuRefusesUndefinedParentAndIgnoresUnknownPathWhenEnabling()
        {
            var menu = new PluginMainMenu(new FormMain());

            Assert.Throws<System.ArgumentException>(() => menu.Define("/nowhere/entry", "Eintrag"));
            // There is no assertion here: the test passes as long as this call does not throw.
            menu.SetEnabled("/zz_windows/200_close_all", false);
        }
    }
}
