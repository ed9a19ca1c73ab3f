/*
 * Plugin contract testing a DatabaseConnectionInfo and returning a TestDatabaseConnectionResult,
 * with a Rank and a Caption per implementation.
 */
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
    public interface IPluginTestDatabaseConnection : IPlugin
    {
        int Rank { get; }

        string Caption { get; }

        TestDatabaseConnectionResult TestDatabaseConnection(DatabaseConnectionInfo info);
    }
}
