using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var formMain = new FormMain();
            var kernel = Start(formMain, GetPluginAssemblies(AppDomain.CurrentDomain.BaseDirectory));
            try
            {
                // Erst die Datenbank, dann die Anmeldung; wer eins davon abbricht, beendet das Programm.
                if (kernel.GetPlugin<PluginDbConnection>().Open())
                {
                    // Die Modelle laden nacheinander in diesem Thread; gleichzeitig ladende Modelle,
                    // die einander nachschlagen, würden aufeinander warten.
                    kernel.GetPlugin<IPluginModelFacade>().Select<IUserCreatedObject>();
                    kernel.GetPlugin<IPluginFunctionLogin>().Login();
                    if (kernel.GetPlugin<IPluginAuth>().Current != null)
                    {
                        Application.Run(formMain);
                    }
                }
            }
            finally
            {
                kernel.Stop();
            }
        }

        /// <summary> Erzeugt den Kernel mit dem Hauptmenü des Fensters und den Plugins der Assemblies und startet ihn. </summary>
        public static MicroKernel Start(FormMain formMain, IEnumerable<Assembly> assemblies)
        {
            var kernel = new MicroKernel();
            kernel.Register(new PluginMainMenu(formMain));
            kernel.Load(assemblies);
            kernel.Start();
            return kernel;
        }

        /// <summary> Das Programm selbst und alle LanvaVan-Assemblies im Programmordner. </summary>
        public static IEnumerable<Assembly> GetPluginAssemblies(string folder)
        {
            return new[] { typeof(Program).Assembly }.Concat(
                Directory.GetFiles(folder, "LanvaVan.*.dll").OrderBy(f => f).Select(Assembly.LoadFrom));
        }
    }
}
