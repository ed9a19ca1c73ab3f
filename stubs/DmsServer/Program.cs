// Stand-in for the external document server (not available): the console program that starts it.
// mono DmsServer.exe [port] [data folder]; without arguments port 7001 and the folder DmsServer beside
// the program (a copy of stubs/DmsServer/data made by the build).
using System;
using System.IO;
using System.Threading;

namespace DmsServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 7001;
            var folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DmsServer");
            using (new Server(port, folder))
            {
                Console.WriteLine("Stand-in des Dokumentenservers auf http://127.0.0.1:" + port + "/, Daten in " + folder);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
