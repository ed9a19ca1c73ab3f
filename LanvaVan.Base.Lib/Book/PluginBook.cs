/*
 * Books the circles handed to Call or saves them as drafts, then deletes a pending draft, all
 * inside one started clone of the transaction repeater. Draft mode and the pending draft are
 * per-call settings: they must be set before Call and are cleared after it.
 */
using System.Collections;
using System.Linq;
using LanvaVan.Base.Lib;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Attributes;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.Book.Lib
{
    /// <summary>
    /// Das Buchen ohne eigene Maske: im Entwurfsmodus werden die übergebenen Kreise als neue
    /// Entwürfe gespeichert, sonst gebucht. Danach wird ein offener Entwurf aufgelöst (gelöscht)
    /// und der Modus zurückgesetzt.
    /// </summary>
    public class PluginBook : Plugin, IPluginBook
    {
        private bool _draftMode;
        private AccountingCircle _pendingDraft;

        [Requirement]
        public IPluginTransactionDataFacade PluginTransactionDataFacade { get; set; }

        [Requirement]
        public PluginTransactionDataSinkDynamicData PluginTransactionDataSinkDynamicData { get; set; }

        [Requirement]
        public IPluginTransactionRepeater PluginTransactionRepeater { get; set; }

        public void SetPendingDraftToResolve(AccountingCircle draft)
        {
            _pendingDraft = draft;
        }

        public void SetDraftMode()
        {
            _draftMode = true;
        }

        public void Call(ArrayList objects)
        {
            // Objects in the list that are not circles are ignored.
            var circles = objects.OfType<AccountingCircle>().ToList();
            PluginTransactionRepeater.Clone().Start(() =>
            {
                if (_draftMode)
                {
                    // In draft mode the circles are saved even when the list is empty; booking
                    // only runs when there is at least one circle.
                    PluginTransactionDataSinkDynamicData.Save(circles.ToArray());
                }
                else if (circles.Any())
                {
                    PluginTransactionDataFacade.Book(circles);
                }

                // The pending draft is deleted in both modes.
                if (_pendingDraft != null)
                {
                    PluginTransactionDataSinkDynamicData.Delete(_pendingDraft);
                }
            });
            _draftMode = false;
            _pendingDraft = null;
        }
    }
}
