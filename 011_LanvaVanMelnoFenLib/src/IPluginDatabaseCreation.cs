/*
 * Plugin contract that creates a database from connection info plus backend user name and
 * password, returns a bool, and reports progress through an event.
 */
using System;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginDatabaseCreation : IPlugin
    {
        event EventHandler<ProgressEventArgs> CreationProgress;

        bool CreateDatabase(DatabaseConnectionInfo connectionInfo, string backendUserName, string backendPassword);
    }
}
