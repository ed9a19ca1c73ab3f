using System;
using MelnoFen.Kernel;
using MelnoFen.Kernel.Classes;
using System.Drawing;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Base interface of extensions.
    /// </summary>
    public interface IExtension : IComparable
    {
        /// <summary>
        /// Event which fire to indicate the Extension is discarded.
        /// </summary>
        event EventHandler Discarded;

        /// <summary>
        /// Event fire when Progress is changed.
        /// </summary>
        event EventHandler ProgressChanged;

        /// <summary>
        /// Event fire when Status is changed.
        /// </summary>
        event EventHandler StatusChanged;

        /// <summary>
        /// Event fire when Caption is changed.
        /// </summary>
        event EventHandler CaptionChanged;

        /// <summary>
        /// Indicates the current user      can use this extension.
        /// </summary>
        bool AccessGranted { get; }

        /// <summary>
        /// Name of extension. Extensions will usually be presented to the user.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Control of Extension. If extension just has a UI, then this property must be non - null.
        /// </summary>
        Control Control { get; }

        /// <summary>
        /// Description.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Rank. Extensions will be sorted by their ranks.
        /// </summary>
        int Rank { get; }

        /// <summary>
        /// Group path. Extensions will be collected by their Group. '/' will be take as special split letter.
        /// </summary>
        string Group { get; }

        /// <summary>
        /// An image for when some presentational medium is needed.
        /// </summary>
        Image Image { get; }

        /// <summary>
        /// The progress of a scheduler.
        /// </summary>
        int Progress { get; }

        /// <summary>
        /// The status of a scheduler.
        /// </summary>
        string Status { get; }

        /// <summary>
        /// Reports whether this extension relates to the given object. What counts as containing it
        /// is left to each implementation.
        /// </summary>
        bool Contains(object obj);

        /// <summary>
        /// Discard this extension.
        /// </summary>
        void Discard();

        /// <summary>
        /// Set Kernel and register events.
        /// </summary>
        /// <param name="kernel">Kernel of PlugIn engine.</param>
        void Set(MicroKernel kernel);
    }

    /// <summary>
    /// Interface of ContextExtension.
    /// </summary>
    public interface IContextExtension
    {
        /// <summary>
        /// Event fire when a IContextExtension changed.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Event fire when a IContextExtension demand some Extension.
        /// </summary>
        event EventHandler<TypedEventArgs<object>> Demand;

        /// <summary>
        /// Event fire when a IContextExtension is discarded.
        /// </summary>
        event EventHandler Discarded;

        /// <summary>
        /// Caption shown in menu or button.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Category - it shows if this function is NEEDED for Project or just Report functionality.
        /// </summary>
        ContextFunctionCategory Category { get; }

        /// <summary>
        /// Context of IContextExtension.
        /// </summary>
        Context Context { get; set; }

        /// <summary>
        /// Indicates enabled status in application.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Visbility of IContextExtension in application.
        /// </summary>
        bool Visible { get; }

        /// <summary>
        /// Image Resource for IContextExtension.
        /// </summary>
        Image Image { get; }

        /// <summary>
        /// Rank of IContextExtension.
        /// </summary>
        string Rank { get; }

        /// <summary>
        /// Assignable Shortcut for IContextExtension, configured at build-time.
        /// </summary>
        Keys Shortcut { get; }

        /// <summary>
        /// The Tool Tip.
        /// </summary>
        string ToolTip { get; }

        /// <summary>
        /// The rutine to perform when execution is invoked.
        /// </summary>
        void Execute();

        /// <summary>
        /// Discard a IContextExtension.
        /// </summary>
        void Discard();
    }

    /// <summary>
    /// An editable extension that manages a single current object. Handle tells whether the object
    /// is accepted, Set replaces it, and Clear sets it to null. Resources the extension lacks are
    /// requested through Demand, whose TypedEventArgs carry the requested object. Because it
    /// derives from IExtensionEditable, Modified, Savable, TrySave and Reset apply to whatever
    /// object is currently set.
    /// </summary>
    public interface IExtensionContext : IExtensionEditable
    {
        /// <summary>
        /// Demand for a resource.
        /// </summary>
        event EventHandler<TypedEventArgs<object>> Demand;

        /// <summary>
        /// Indicate whether the Context can handle this object.
        /// </summary>
        bool Handle(object obj);

        /// <summary>
        /// Clear the Context. Set the currenct managed resource to NULL.
        /// </summary>
        void Clear();

        /// <summary>
        /// By default an object equal to the current one may be treated as already set. Pass true
        /// to force it to be set again, for example to reload state from the same object.
        /// </summary>
        void Set(object obj, bool enforceIfEqualWithCurrent = false);
    }

    /// <summary>
    /// Editable extension contract. Modified reports unsaved data and Savable reports whether
    /// saving is possible. TrySave returns false instead of throwing when the save does not
    /// succeed, so callers must check the result before discarding or resetting. Reset returns the
    /// extension and all its content to the initial state. Changed is raised whenever the editable
    /// state changes, so listeners can refresh Modified and Savable.
    /// </summary>
    public interface IExtensionEditable : IExtension
    {
        /// <summary>
        /// Fired when the editable extension has changed its state.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Indicates whether the extension has any unsaved data.
        /// </summary>
        bool Modified { get; }

        /// <summary>
        /// Indicates whether the extension can save the content.
        /// </summary>
        bool Savable { get; }

        /// <summary>
        /// Reset the extension and all content.
        /// </summary>
        void Reset();

        /// <summary>
        /// Save data.
        /// </summary>
        bool TrySave();
    }
}
