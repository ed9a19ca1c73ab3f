using System.Collections;
using LanvaVan.Base.Lib;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.Book.Lib
{
    /// <summary> Das Buchen von Kreisen; im Entwurfsmodus werden die übergebenen Kreise als neue Entwürfe gespeichert. </summary>
    public interface IPluginBook : IPlugin
    {
        /// <summary> Der Entwurf, den das Buchen auflösen soll (null: keiner). </summary>
        void SetPendingDraftToResolve(AccountingCircle draft);

        void SetDraftMode();

        void Call(ArrayList objects);
    }
}
