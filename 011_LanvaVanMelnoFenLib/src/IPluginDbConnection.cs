using System;
using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Manages the list of known database connections and which one is active.
    /// </summary>
    public interface IPluginDbConnection : IPlugin
    {
        /// <summary>
        ///     Returns currently used DatabaseConnectionInfo or none.
        /// </summary>
        /// <value>The active db info.</value>
        DatabaseConnectionInfo Active { get; set; }

        /// <summary>
        ///     Gets default webserivce database info.
        /// </summary>
        /// <value>The webservice databaseinfo.</value>
        DatabaseConnectionInfo Default { get; set; }

        /// <summary>
        /// Raised when Active is set to another connection.
        /// </summary>
        event EventHandler ActiveChanged;

        /// <summary>
        ///     Adds the specified info.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="savable">if set to <c>true</c> [savable].</param>
        void Add(DatabaseConnectionInfo info, bool savable);

        /// <summary>
        ///     Determines whether the specified DatabaseConnectionInfo is contained.
        /// </summary>
        /// <param name="info">The info.</param>
        bool Contains(DatabaseConnectionInfo info);

        /// <summary>
        ///     Gets the database infos. Does not contain webserivce db info.
        /// </summary>
        /// <returns>The currently used database infos.</returns>
        List<DatabaseConnectionInfo> GetInfos();

        /// <summary>
        ///     Deletes the specified info.
        /// </summary>
        /// <param name="info">The info.</param>
        void Delete(DatabaseConnectionInfo info);

        /// <summary>
        /// Persists the connection list.
        /// </summary>
        void Save();
    }
}
