using System.Collections.Generic;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Payment.Lib
{
    /// <summary>
    /// Speichert die Übermittlungen (<see cref="InstructionOrder"/>) ausgeführter Zahlungsanweisungen und bucht sie.
    /// </summary>
    public interface IPluginSaveOrdersAndBook : IPlugin
    {
        void Prepare(List<Instruction> instructions);

        void BookAndSaveOrders(List<ExportInfo> succeeded);
    }
}
