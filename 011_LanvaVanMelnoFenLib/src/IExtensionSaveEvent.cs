using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    ///     Interface for Extensions implementing save logic after Wizard Finish
    /// </summary>
    public interface IExtensionSaveEvent
    {
        /// <summary>
        ///     Called on Wizard Finish
        /// </summary>
        event EventHandler DemandSave;

        /// <summary>
        ///     Called before saving
        /// </summary>
        void BeginUpdate();

        /// <summary>
        ///     Called after saving
        /// </summary>
        void EndUpdate();
    }
}
