/*
 * During Init, it scans every plugin type for ContextFunctionAttribute and stores one factory per
 * attribute for a ContextFunctionExtension of the attribute's type. Each time a Context raises
 * ToolStripSet, a fresh extension from every factory, plus the extensions of
 * IPluginContextFunction plugins, is added to that context. Stop unsubscribes from the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.MelnoFen.Lib.Attributes;
using MelnoFen.Kernel.Classes;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary>
    /// Liest beim Start die [ContextFunction]-Attribute aller Plugins und fügt jedem neuen
    /// Kontextmenü je Attribut einen Eintrag hinzu, dazu die Erweiterungen jedes
    /// IPluginContextFunction-Plugins.
    /// </summary>
    public class PluginContextFunctions : Plugin
    {
        private readonly List<Func<IContextExtension>> _extensions = new List<Func<IContextExtension>>();

        public override void Init()
        {
            foreach (var plugin in Kernel.GetPlugins<IPlugin>())
            {
                foreach (ContextFunctionAttribute attribute in plugin.GetType().GetCustomAttributes(typeof(ContextFunctionAttribute), false))
                {
                    // The connector is built once per attribute, from the plugin and the
                    // attribute, and is shared by every extension made for that attribute.
                    var connector = Activator.CreateInstance(typeof(ContextFunctionConnector<>).MakeGenericType(attribute.Type), plugin, attribute);
                    var extensionType = typeof(ContextFunctionExtension<>).MakeGenericType(attribute.Type);
                    // A factory is stored rather than an instance, so each context menu gets its
                    // own extension object.
                    _extensions.Add(() => (IContextExtension)Activator.CreateInstance(extensionType, connector, attribute));
                }
            }
            Context.ToolStripSet += Context_ToolStripSet;
        }

        public override void Stop()
        {
            Context.ToolStripSet -= Context_ToolStripSet;
        }

        /// <summary>
        /// IPluginContextFunction plugins are asked again on every event, so their extensions are
        /// not cached.
        /// </summary>
        private void Context_ToolStripSet(object sender, EventArgs e)
        {
            ((Context)sender).AddContextFunction(_extensions.Select(create => create())
                                                            .Concat(Kernel.GetPlugins<IPluginContextFunction>().SelectMany(p => p.GetExtensions())));
        }
    }
}
