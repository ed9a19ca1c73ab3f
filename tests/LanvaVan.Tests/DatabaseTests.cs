/*
 * Runs against the one test database that the fixture builds: schema creation and migration
 * bookkeeping, login and path-based rights, saving models and settings, feeding forms from the
 * model facade, package execution and date periods. Logins, users and rows saved by one test stay
 * in place for the later ones, so tests that need a user log in themselves and check only rows
 * they create or rows from the fixture's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Host;
using LanvaVan.MelnoFen.Lib;
using Xunit;

namespace LanvaVan.Tests
{
    [Collection("Database")]
    public class DatabaseTests : IClassFixture<DatabaseFixture>
    {
        private readonly DatabaseFixture _db;

        public DatabaseTests(DatabaseFixture db)
        {
            _db = db;
        }

        [Fact]
        public void EmptyDatabaseIsBroughtUpToDateAndAppliedMigrationsDoNotRunAgain()
        {
            Assert.True(_db.Created);
            // Each migration of every migration-script plugin must have been recorded exactly
            // once.
            var applied = Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM migration"));
            Assert.Equal(_db.Kernel.GetPlugins<IPluginDatabaseMigrationScripts>().SelectMany(p => p.GetMigrations()).Count(), applied);
            // Creation seeds the user with id 1 as admin.
            Assert.Equal("admin", DatabaseFixture.Scalar("SELECT login FROM `user` WHERE id = 1"));

            // A second run finds nothing to do; the scripts would fail on the existing tables.
            Assert.True(_db.Get<IPluginDatabaseCreation>().CreateDatabase(DatabaseFixture.Info, DatabaseFixture.Info.UserName, DatabaseFixture.Info.Password));
            Assert.Equal(applied, Convert.ToInt64(DatabaseFixture.Scalar("SELECT COUNT(*) FROM migration")));
        }

        [Fact]
        public void DefaultUserLogsInAndWrongPasswordIsRefused()
        {
            var auth = _db.Get<IPluginAuth>();
            // Logging out first clears any user left by another test, so the failed login must
            // leave Current null.
            auth.Logout();

            Assert.False(auth.TryLogin("admin", "falsch"));
            Assert.Null(auth.Current);

            Assert.True(auth.TryLogin("admin", "LanvaVan1!"));
            Assert.Equal(User.ID_DEFAULT_USER, auth.Current.Id);
            Assert.True(auth.Current.IsAdmin);
            Assert.True(auth.Access("report/groupedaccount"));
        }

        [Fact]
        public void InsertThroughStatementConfigReturnsTheNewId()
        {
            var facade = _db.Get<IPluginModelFacade>();
            var admin = facade.Lookup<User>(User.ID_DEFAULT_USER);
            var setting = new Setting("Test.Insert", admin) { UserCreation = admin };

            facade.Save(setting);

            // The new id must be the highest in the table; the shared collection keeps other test
            // classes from inserting at the same time.
            Assert.Equal(Convert.ToInt32(DatabaseFixture.Scalar("SELECT MAX(id) FROM setting")), setting.Id);
            Assert.Contains(setting, facade.Select<Setting>());
        }

        [Fact]
        public void RightsCoverTheirSubpathsAndIntermediateAccessLooksBelow()
        {
            var facade = _db.Get<IPluginModelFacade>();
            var auth = _db.Get<IPluginAuth>();
            Assert.True(auth.TryLogin("admin", "LanvaVan1!"));
            var clerk = new User("clerk") { UserCreation = auth.Current };
            facade.Save(clerk);
            // The clerk gets one right, on a subpath below report/groupedaccount.
            facade.Save(new UserData(clerk, User.CalculateHash("clerk", "Geheim-123"), "Carla", "Clerk"),
                        new Authorization(clerk, "report/groupedaccount/1execute"));
            var changes = 0;
            // The callback counts calls, and the test expects at least one by the end.
            auth.Define("report/groupedaccount", "Auswertung", "", (s, e) => changes++);

            Assert.True(auth.TryLogin("clerk", "Geheim-123"));
            // The user's text is the last name, a comma, then the first name.
            Assert.Equal("Clerk, Carla", auth.Current.ToString());
            // A right also covers paths below it.
            Assert.True(auth.Access("report/groupedaccount/1execute/details"));
            // Without the second argument, the parent of a granted path is refused.
            Assert.False(auth.Access("report/groupedaccount"));
            // With true, the parent is granted because a right lies below it; report/other has
            // none below, so it is refused.
            Assert.True(auth.Access("report/groupedaccount", true));
            Assert.False(auth.Access("report/other", true));
            Assert.True(changes > 0);
        }

        [Fact]
        public void SettingsArePerUserWithGlobalFallback()
        {
            var settings = _db.Get<IPluginSettingsManagement>();
            var auth = _db.Get<IPluginAuth>();
            Assert.True(auth.TryLogin("admin", "LanvaVan1!"));

            // A null user stores the global value.
            settings.SaveSetting("Test.Setting", (User)null, "global");
            Assert.Equal("global", settings.GetValue("Test.Setting"));

            // This stores two values for the logged-in user, which then come before the global
            // one.
            settings.SaveSetting("Test.Setting", "a", "b");
            Assert.Equal(new[] { "a", "b" }, settings.GetValues("Test.Setting"));

            // Clearing the user's value makes the global value apply again.
            settings.ClearSetting("Test.Setting");
            Assert.Equal("global", settings.GetValue("Test.Setting"));
        }

        /// <summary>
        /// The connect plugin is expected to call the method marked RenewSource with the available
        /// users and again after each save; Clear then AddRange replaces the whole list each time.
        /// </summary>
        public class FormUsers : FormStandard
        {
            public readonly List<User> Users = new List<User>();

            [AddData(AddDataEnum.RenewSource)]
            public void Add(IEnumerable<User> users)
            {
                Users.Clear();
                Users.AddRange(users);
            }
        }

        [Fact]
        public void ConnectedFormGetsTheAvailableObjectsAndTheirRenewals()
        {
            var facade = _db.Get<IPluginModelFacade>();
            var admin = facade.Lookup<User>(User.ID_DEFAULT_USER);
            var form = new FormUsers();

            _db.Get<IPluginConnectFormStandardToFacade>().Connect(form);
            Assert.Contains(admin, form.Users);

            var created = new User("renewed") { UserCreation = admin };
            facade.Save(created);
            // The save alone must renew the form's list, with no second Connect.
            Assert.Contains(created, form.Users);
        }

        [Fact]
        public void PackagesReportProgressThroughTheRepeater()
        {
            var repeater = _db.Get<IPluginTransactionRepeater>().Clone("Test");
            // Five objects in packages of 2 give packages of 2, 2 and 1.
            var objects = Enumerable.Range(0, 5).Select(i => new Setting("p" + i, null)).ToList();
            var packages = new List<int>();

            // The package result is checked inside the repeated action, and Start's own result
            // outside it.
            Assert.True(repeater.Start(() =>
                Assert.True(_db.Get<IPluginPackageExecution>().ExecuteInPackages(objects, 2, p => packages.Add(p.Count()), repeater, "{0} Objekte"))));

            Assert.Equal(new[] { 2, 2, 1 }, packages);
        }

        [Fact]
        public void PreviousQuarterEndsBeforeTheQuarterOfTheDate()
        {
            // February 10, 2026 lies in the first quarter of 2026, so the previous quarter is the
            // last quarter of 2025, across the year boundary.
            var quarter = DatePeriod.GetPreviousQuarter(new DateTime(2026, 2, 10));

            Assert.Equal(new DateTime(2025, 10, 1), quarter.Begin);
            Assert.Equal(new DateTime(2025, 12, 31), quarter.End);
            Assert.Contains(_db.Get<IPluginDatePeriods>().GetDatePeriods(), p => p.Name == "Vorjahr");
        }
    }
}
