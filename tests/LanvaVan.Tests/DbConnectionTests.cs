/*
 * Round-trips a database connection through the application settings: one instance adds, activates
 * and saves it, the settings are reloaded, and a new instance must list it again. The connection
 * is then deleted and saved, so the settings end without it.
 */
using LanvaVan.MelnoFen.Host;
using LanvaVan.MelnoFen.Host.Properties;
using Xunit;

namespace LanvaVan.Tests
{
    public class DbConnectionTests
    {
        [Fact]
        public void SavedConnectionIsOfferedAgainAfterTheNextStart()
        {
            var connections = new PluginDbConnection();
            connections.Init();
            connections.Add(DatabaseFixture.Info, true);
            connections.Active = DatabaseFixture.Info;
            connections.Save();

            Settings.Default.Reload();
            var next = new PluginDbConnection();
            next.Init();

            Assert.True(next.Contains(DatabaseFixture.Info));
            Assert.Equal(DatabaseFixture.Info.Name, Settings.Default.ActiveDatabaseConnection);

            next.Delete(DatabaseFixture.Info);
            next.Save();
        }
    }
}
