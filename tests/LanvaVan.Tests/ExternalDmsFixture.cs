using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LanvaVan.MelnoFen.Lib;
using Xunit;

namespace LanvaVan.Tests
{
    /// <summary> The program with the external document server switched on (tests/data/external_dms.sql) and pointed at the stand-in of stubs/DmsServer, started on a free port with a copy of its data. </summary>
    public class ExternalDmsFixture : DatabaseFixture
    {
        private readonly DmsServer.Server _server;

        public ExternalDmsFixture() : base("lanvavan.sql", "external_dms.sql")
        {
            var source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DmsServer");
            Folder = Path.Combine(Path.GetTempPath(), "DmsServer-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, file.Substring(source.Length + 1))));
                File.Copy(file, Path.Combine(Folder, file.Substring(source.Length + 1)));
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new DmsServer.Server(port, Folder);
            Assert.True(Get<IPluginAuth>().TryLogin("admin", "LanvaVan1!"));
            Get<IPluginSettingsManagement>().SaveSetting("LanvaVan.Documents.ExternalDms.BaseUri", (User)null, "http://127.0.0.1:" + port);
        }

        /// <summary> The stand-in's data folder, where it keeps what it is sent. </summary>
        public string Folder { get; }

        public override void Dispose()
        {
            _server.Dispose();
            Directory.Delete(Folder, true);
            base.Dispose();
        }
    }
}
