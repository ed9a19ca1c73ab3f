using System;
using System.IO;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Host;
using LanvaVan.MelnoFen.Lib;
using LanvaVan.Payment.Lib;
using MelnoFen.Kernel.Classes;
using MySql.Data.MySqlClient;

namespace LanvaVan.Tests
{
    /// <summary>
    /// The program's plugins on a new test database (see db.sh), brought up to date, loaded with tests/data and opened.
    /// Test classes that use it share the collection "Database", so they never rebuild the database at the same time.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        public static readonly DatabaseConnectionInfo Info = new DatabaseConnectionInfo("test", "lanvavan_test", "127.0.0.1", 3306, "lanvavan", "LanvaVan-2026");

        public DatabaseFixture()
        {
            Execute("DROP DATABASE IF EXISTS lanvavan_test; CREATE DATABASE lanvavan_test CHARACTER SET utf8mb4");
            // The plugin assemblies as the program finds them beside it (here: the ones the tests reference).
            Kernel = Program.Start(new FormMain(), Program.GetPluginAssemblies(AppDomain.CurrentDomain.BaseDirectory));
            Created = Kernel.GetPlugin<IPluginDatabaseCreation>().CreateDatabase(Info, Info.UserName, Info.Password);
            using (var connection = MySqlUtil.CreateConnection(Info))
            {
                foreach (var data in new[] { "lanvavan.sql", "payment.sql" })
                {
                    new MySqlScript(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", data))).Execute();
                }
            }
            Kernel.GetPlugin<IPluginDbConnection>().Active = Info;
            // Loads every model, as the models' own loading does in the background once the database opens.
            Get<IPluginModelFacade>().Select<IUserCreatedObject>();
        }

        public MicroKernel Kernel { get; }

        public bool Created { get; }

        public T Get<T>() where T : class => Kernel.GetPlugin<T>();

        public static object Scalar(string sql)
        {
            using (var connection = MySqlUtil.CreateConnection(Info))
            {
                connection.Open();
                return new MySqlCommand(sql, connection).ExecuteScalar();
            }
        }

        public static void Execute(string sql)
        {
            using (var connection = MySqlUtil.CreateConnection(new DatabaseConnectionInfo(Info) { DataBase = string.Empty }))
            {
                connection.Open();
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            Kernel.Stop();
        }
    }
}
