using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// A command the user can trigger from the application.
    /// </summary>
    public interface IPluginFunction : IPlugin
    {
        /// <summary>
        /// 	Executes the function; this method is automatically linked to a corresponding FunctionRegistry.
        /// </summary>
        /// <remarks>
        /// 	You must register the name of the function as linked to the corresponding FunctionRegistry
        /// within an IPluginViewController. To do so call
        /// 	Hosts.PlugIn.Get(Constants.Plugins.FunctionRegistry).Bind();
        /// Bind() automatically links the entry in registry to this plugin and as soon as an user triggers
        /// the function from his side, this method is being called. In all other aspects it is supposed to
        /// be a regular execution method.
        /// </remarks>
        void Call(ArrayList context);

        /// <summary>
        /// 	Name/Caption of the plugin function
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// 	Description of the command
        /// </summary>
        string Description { get; }

        /// <summary>
        /// 	Enables or disables the command
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// 	Icon of the command
        /// </summary>
        Image Image { get; }

        /// <summary>
        /// 	Command shortcut
        /// </summary>
        Keys ShortcutKeys { get; }

        /// <summary>
        /// 	Raised whenever the user decides to toggle the Enabled property of the command
        /// </summary>
        event EventHandler EnabledChanged;

        /// <summary>
        ///     Gets executed, when User clicks on Function
        /// </summary>
        /// <remarks>
        ///     Replacement for Call()
        /// </remarks>
        event EventHandler<TypedEventArgs<object>> Demand;
    }
}
