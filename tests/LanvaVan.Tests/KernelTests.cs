/*
 * Checks MicroKernel's plugin lifecycle: registration, filling of [Requirement] properties, and
 * the order of Init and Start, with plugins that log to a static list. The assembly attribute
 * turns off parallel test runs in the whole assembly, which keeps this static list and the shared
 * database from concurrent use.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Host;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanvaVan.Tests
{
    public class KernelTests
    {
        public class RecordingPlugin : Plugin
        {
            /// <summary>
            /// Static, so both recording plugin types and every kernel share it; the first fact
            /// clears it before use.
            /// </summary>
            public static readonly List<string> Calls = new List<string>();

            [Requirement]
            public IPluginMenu PluginMenu { get; set; }

            /// <summary>
            /// Appends True or False to the type name, telling whether PluginMenu was filled by
            /// Init time.
            /// </summary>
            public override void Init() => Calls.Add("Init " + GetType().Name + (PluginMenu != null));

            public override void Start() => Calls.Add("Start " + GetType().Name);
        }

        public class SecondRecordingPlugin : RecordingPlugin
        {
        }

        /// <summary> Without a parameterless constructor, so only this test's own kernel holds it. </summary>
        public class MissingRequirementPlugin : Plugin
        {
            public MissingRequirementPlugin(string name)
            {
            }

            [Requirement]
            public IPluginAuth PluginAuth { get; set; }
        }

        [Fact]
        public void FillsRequirementsAndInitsAllBeforeAnyStart()
        {
            RecordingPlugin.Calls.Clear();
            var kernel = new MicroKernel();
            kernel.Register(new PluginMainMenu(new FormMain()));
            kernel.Register(new RecordingPlugin());
            kernel.Register(new SecondRecordingPlugin());

            kernel.Start();

            // Both Inits run before either Start, and each Init already saw the menu plugin
            // injected.
            Assert.Equal(new[] { "Init RecordingPluginTrue", "Init SecondRecordingPluginTrue", "Start RecordingPlugin", "Start SecondRecordingPlugin" }, RecordingPlugin.Calls);
            Assert.Equal(2, kernel.GetPlugins<RecordingPlugin>().Count());
            // The main-menu plugin also answers requests for IPluginMdi.
            Assert.IsType<PluginMainMenu>(kernel.GetPlugin<IPluginMdi>());
        }

        [Fact]
        public void MissingRequirementIsRefused()
        {
            var kernel = new MicroKernel();
            kernel.Register(new MissingRequirementPlugin("ohne Anmeldung"));

            // No registered plugin provides IPluginAuth, so Start throws KernelException.
            Assert.Throws<KernelException>(() => kernel.Start());
        }

        [Fact]
        public void CloneCarriesKernelAndRequirements()
        {
            var menu = new PluginMainMenu(new FormMain());
            var kernel = new MicroKernel();
            var plugin = new RecordingPlugin { Kernel = kernel, PluginMenu = menu };

            // The clone is a new object that keeps the same kernel and the same menu plugin by
            // reference.
            var clone = plugin.Clone<RecordingPlugin>();

            Assert.NotSame(plugin, clone);
            Assert.Same(kernel, clone.Kernel);
            Assert.Same(menu, clone.PluginMenu);
        }
    }
}
