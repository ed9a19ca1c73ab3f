/*
 * Plugin contract that runs an Action through Start or StartWithProgressDialog and returns a bool.
 * Properties set the maximum attempts, the retry question text and caption, cancellation support,
 * the unlimited-time flag and transaction scope use. Clone overloads return another repeater and
 * can take a new action name or retry question, and ReportProgress and ResetProgress feed the
 * progress display.
 */
using System;
using MelnoFen.Kernel.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public interface IPluginTransactionRepeater : IPlugin
	{
        string ActionName { get; set; }

        bool Canceled { get; }

        bool CancellationPending { get; }

        int MaxAttempts { get; set; }

        int ProgressMax { get; set; }

        string QuestionRetryCaption { get; set; }

        string QuestionRetryText { get; set; }

        bool SupportsCancellation { get; set; }

        bool UnlimitedTime { get; set; }

        bool UseTransactionScope { get; set; }

        IPluginTransactionRepeater Clone();

        IPluginTransactionRepeater Clone(string actionName);

        IPluginTransactionRepeater Clone(string questionRetryText, string questionRetryCaption);

        /// <summary>
        /// Two progress forms: this one takes a step, the next takes a maximum and an absolute
        /// position.
        /// </summary>
        void ReportProgress(int step, string text);

        void ReportProgress(int max, int absolute, string text);

        void ResetProgress();

        bool Start(Action action);

        bool StartWithProgressDialog(Action action);

        /// <summary>
        /// When omitted, finalStatusText and postAction are null.
        /// </summary>
        bool StartWithProgressDialog(Action action, FormStandard formToReportProgress, string finalStatusText = null, Action postAction = null);
    }
}
