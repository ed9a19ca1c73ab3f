using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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

        public DatabaseFixture() : this("lanvavan.sql", "payment.sql")
        {
        }

        /// <summary> Loads the given files of tests/data and waits until the settings and accounting units have had their first load, which the document plugins observe. </summary>
        protected DatabaseFixture(params string[] data)
        {
            Execute("DROP DATABASE IF EXISTS lanvavan_test; CREATE DATABASE lanvavan_test CHARACTER SET utf8mb4");
            Kernel = Program.Start(new FormMain(), new[] { typeof(Program).Assembly, typeof(PluginTransactionDataFacade).Assembly, typeof(Base.ReportExpenditure.PluginReportExpenditure).Assembly, typeof(PaymentSetting).Assembly,
                                                           typeof(Base.DeleteDraft.PluginDeleteDraft).Assembly, typeof(Base.ReportLockedAccounts.PluginReportLockedAccounts).Assembly,
                                                           typeof(Documents.AdapterLanvaVan.PluginAdapterLanvaVan).Assembly, typeof(Documents.AdapterDmsStarke.PluginAdapterDmsStarke).Assembly,
                                                           typeof(Documents.AccountExportToExternalDms.PluginAccountExportToExternalDms).Assembly,
                                                           typeof(Payment.AllocateBankMovements.PluginAllocateBankMovements).Assembly, typeof(Payment.BankingFacade.PluginBankingFacade).Assembly });
            Created = Kernel.GetPlugin<IPluginDatabaseCreation>().CreateDatabase(Info, Info.UserName, Info.Password);
            using (var connection = MySqlUtil.CreateConnection(Info))
            {
                foreach (var file in data)
                {
                    new MySqlScript(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", file))).Execute();
                }
            }
            var settings = new TaskCompletionSource<bool>();
            var units = new TaskCompletionSource<bool>();
            Get<IPluginModelFacade>().ObserveInitialLoadComplete<Setting>((s, e) => settings.TrySetResult(true));
            Get<IPluginModelFacade>().ObserveInitialLoadComplete<IAccountingUnit>((s, e) => units.TrySetResult(true));
            Kernel.GetPlugin<IPluginDbConnection>().Active = Info;
            // Loads every model, as the models' own loading does in the background once the database opens.
            Get<IPluginModelFacade>().Select<IUserCreatedObject>();
            Task.WaitAll(new Task[] { settings.Task, units.Task }, TimeSpan.FromSeconds(30));
        }

        public MicroKernel Kernel { get; }

        public bool Created { get; }

        public T Get<T>() where T : class => Kernel.GetPlugin<T>();

        /// <summary> The mandatory client 1000 of tests/data. </summary>
        public IMandatoryClient Client => Get<IPluginModelFacade>().GetAvailable<IMandatoryClient>().Single(c => c.Number == "1000");

        public IAccount Account(string number) => Client.GetAvailableAccountTypes().SelectMany(t => t.GetAvailableAccounts()).Single(a => a.Number == number);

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

        public virtual void Dispose()
        {
            Kernel.Stop();
        }
    }
}
