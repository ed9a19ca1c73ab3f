using System;
using System.Collections.Generic;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Führt Listen paketweise aus; mit einem Wiederholer gehen Fortschritt und Abbruch über ihn. </summary>
    public class PluginPackageExecution : Plugin, IPluginPackageExecution
    {
        public bool ExecuteInPackages(IEnumerable<IPackageExecutionObject> list, int packageSize, Action<IEnumerable<IPackageExecutionObject>> executePart, string message)
        {
            return PackageExecution<IPackageExecutionObject>.ExecuteInPackages(list, packageSize, executePart, null, null);
        }

        /// <param name="message"> Fortschrittstext; {0} wird durch die Zahl der bereits ausgeführten Objekte ersetzt. </param>
        public bool ExecuteInPackages(IEnumerable<IPackageExecutionObject> list, int packageSize, Action<IEnumerable<IPackageExecutionObject>> executePart, IPluginTransactionRepeater repeater, string message)
        {
            return PackageExecution<IPackageExecutionObject>.ExecuteInPackages(list, packageSize, executePart,
                (progress, size) => repeater.ReportProgress(size, string.Format(message, progress)),
                () => repeater.CancellationPending);
        }
    }
}
