/*
 * Exposes the library's TransactionRepeater as a plugin, with every property and method forwarding
 * to one private instance. Clone builds a new plugin with its own repeater and copies the kernel
 * and the configuration, but not progress or cancellation state. The StartWithProgressDialog
 * overload with a form wraps the action so that an optional follow-up runs on the form after a run
 * that completed without cancellation.
 */
using System;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib;
using MelnoFen.Kernel.Classes;

namespace LanvaVan.MelnoFen.Host
{
    /// <summary> Der Dienst auf dem <see cref="TransactionRepeater"/> der Bibliothek; jede Aktion bekommt einen eigenen Klon. </summary>
    public class PluginTransactionRepeater : Plugin, IPluginTransactionRepeater
    {
        /// <summary>
        /// Each plugin instance owns its repeater. Clones get a new one, so cancellation and
        /// progress of one run never show up in another.
        /// </summary>
        private readonly TransactionRepeater _repeater = new TransactionRepeater();

        public string ActionName { get => _repeater.ActionName; set => _repeater.ActionName = value; }

        public bool Canceled => _repeater.Canceled;

        public bool CancellationPending => _repeater.CancellationPending;

        public int MaxAttempts { get => _repeater.MaxAttempts; set => _repeater.MaxAttempts = value; }

        public int ProgressMax { get => _repeater.ProgressMax; set => _repeater.ProgressMax = value; }

        public string QuestionRetryCaption { get => _repeater.QuestionRetryCaption; set => _repeater.QuestionRetryCaption = value; }

        public string QuestionRetryText { get => _repeater.QuestionRetryText; set => _repeater.QuestionRetryText = value; }

        public bool SupportsCancellation { get => _repeater.SupportsCancellation; set => _repeater.SupportsCancellation = value; }

        public bool UnlimitedTime { get => _repeater.UnlimitedTime; set => _repeater.UnlimitedTime = value; }

        public bool UseTransactionScope { get => _repeater.UseTransactionScope; set => _repeater.UseTransactionScope = value; }

        public IPluginTransactionRepeater Clone()
        {
            // The clone is created with new rather than through the kernel, so Kernel is copied by
            // hand. ProgressMax is not copied and starts at the new repeater's default.
            return new PluginTransactionRepeater
            {
                Kernel = Kernel,
                ActionName = ActionName,
                MaxAttempts = MaxAttempts,
                QuestionRetryCaption = QuestionRetryCaption,
                QuestionRetryText = QuestionRetryText,
                SupportsCancellation = SupportsCancellation,
                UnlimitedTime = UnlimitedTime,
                UseTransactionScope = UseTransactionScope
            };
        }

        public IPluginTransactionRepeater Clone(string actionName)
        {
            var clone = Clone();
            // The clone's action name is replaced; the original keeps its own.
            clone.ActionName = actionName;
            return clone;
        }

        public IPluginTransactionRepeater Clone(string questionRetryText, string questionRetryCaption)
        {
            var clone = Clone();
            // Only the retry question and its caption differ from the original; all other settings
            // come from Clone.
            clone.QuestionRetryText = questionRetryText;
            clone.QuestionRetryCaption = questionRetryCaption;
            return clone;
        }

        public void ReportProgress(int step, string text) => _repeater.ReportProgress(step, text);

        public void ReportProgress(int max, int absolute, string text) => _repeater.ReportProgress(max, absolute, text);

        public void ResetProgress() => _repeater.ResetProgress();

        public bool Start(Action action) => _repeater.Start(action);

        public bool StartWithProgressDialog(Action action) => _repeater.StartWithProgressDialog(action);

        /// <summary> Die Nachaktion läuft nach einer vollständigen, nicht abgebrochenen Aktion im Thread des Fensters. </summary>
        public bool StartWithProgressDialog(Action action, FormStandard formToReportProgress, string finalStatusText = null, Action postAction = null)
        {
            // The action is wrapped so that the follow-up check happens inside the repeater's run,
            // right after the action returns. If the action throws, the follow-up is never
            // reached.
            return _repeater.StartWithProgressDialog(() =>
            {
                action();
                // CancellationPending is read after the action has finished, so a cancel requested
                // during the run suppresses the follow-up.
                if (postAction != null && !CancellationPending)
                {
                    // BeginInvoke queues the follow-up on the thread that owns the form's handle
                    // and does not wait for it. The wrapped action can therefore return before the
                    // follow-up runs.
                    formToReportProgress.BeginInvoke((MethodInvoker)(() => postAction()));
                }
            }, formToReportProgress, finalStatusText);
        }
    }
}
