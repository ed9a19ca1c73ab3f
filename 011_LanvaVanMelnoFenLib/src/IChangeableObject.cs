using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Interface for all object within the system supporting change events.
    /// </summary>
    public interface IChangeableObject : IHistoryObject
    {
        #region Events

        /// <summary>
        /// Event declaration whenever the object's content has been changed.
        /// </summary>
        event EventHandler Changed;

        #endregion Events
    }
}
