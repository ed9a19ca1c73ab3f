// Stand-in bank (stubs/Bank): "mono Bank.Stub.exe [data folder]" serves the accounts of the data folder
// (default: BankData beside the program) on 127.0.0.1 at the port in LANVAVAN_BANK_PORT (8940 if unset).
// A second start while the port is taken ends at once.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Bank.Stub
{
    public static class Program
    {
        public const string PORT_VARIABLE = "LANVAVAN_BANK_PORT";
        public const int DEFAULT_PORT = 8940;

        public static int Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BankData");
            var port = int.TryParse(Environment.GetEnvironmentVariable(PORT_VARIABLE), out var value) ? value : DEFAULT_PORT;
            try
            {
                new StandInBank(port, folder).Start();
            }
            catch (Exception exception) when (exception is HttpListenerException || exception is SocketException)
            {
                Console.Error.WriteLine($"Stand-in-Bank nicht gestartet (Port {port}): {exception.Message}");
                return 1;
            }
            Console.WriteLine($"Stand-in-Bank auf Port {port}, Konten in {folder}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
