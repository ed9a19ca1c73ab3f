/*
 * Runs an action, optionally inside a TransactionScope, and retries it up to MaxAttempts times;
 * when those fail, it asks the user through a message box whether to start another round. Start
 * drives the outer ask-and-retry loop, and StartAttempts drives the inner attempt loop. The
 * StartWithProgressDialog overloads run Start on a BackgroundWorker and route progress either to a
 * modal DialogProgress or to a caller's FormStandard. ReportProgress and ResetProgress write to
 * whichever of _dialog and _formToReportProgress is set, and cancellation is honoured by checking
 * the worker's CancellationPending after each run of the action.
 */
namespace LanvaVan.MelnoFen.Lib
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Net.Sockets;
    using System.Transactions;
    using System.Windows.Forms;

    /// <summary>
    /// A class to repeat a transaction or any action multiple times if needed.
    /// </summary>
    [Obsolete()]
    public class TransactionRepeater
    {
        /// <summary>
        /// _dialog, _worker and _formToReportProgress exist only while a StartWithProgressDialog
        /// call is running, and they are reset to null when it ends.
        /// </summary>
        private DialogProgress _dialog;
        private FormStandard _formToReportProgress;
        private int _progressMax;
        private BackgroundWorker _worker;
        private bool _workerSupportsCancellation;

        public TransactionRepeater()
        {
            // Defaults are five attempts per round, with the transaction scope on and cancellation
            // allowed.
            this.MaxAttempts = 5;
            this.QuestionRetryText = Properties.Resources.QuestionRetryText;
            this.QuestionRetryCaption = Properties.Resources.QuestionRetryCaption;
            this.UnlimitedTime = false;
            this.SupportsCancellation = true;
            this.Canceled = false;
            this.UseTransactionScope = true;
            this.ActionName = string.Empty;
        }

        public string ActionName { get; set; }

        public bool Canceled { get; private set; }
        /// <summary>
        /// This is false when no worker exists, so a plain Start call can never be cancelled this
        /// way.
        /// </summary>
        public bool CancellationPending => _worker?.CancellationPending ?? false;

        public int MaxAttempts { get; set; }

        /// <summary>
        /// Maximum progress value for progress dialog. 
        /// </summary>
        public int ProgressMax
        {
            get { return _progressMax; }
            set
            {
                // The new maximum is pushed only when it changes. The dialog is updated through
                // Invoke because the action and its progress calls run on the worker thread.
                if (_progressMax != value)
                {
                    _progressMax = value;
                    _dialog?.Invoke((MethodInvoker)(() => _dialog.ProgressMax = _progressMax));
                    if (_formToReportProgress != null)
                        _formToReportProgress.ProgressMax = value;
                }
            }
        }
        public string QuestionRetryCaption { get; set; }
        public string QuestionRetryText { get; set; }

        public bool SupportsCancellation
        {
            get { return _workerSupportsCancellation; }
            // The value is read when a worker or dialog is created, so a change affects only later
            // start calls.
            set { _workerSupportsCancellation = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the repeating should last longer than the default timeout.
        /// If <see cref="UnlimitedTime"/> is <c>true</c>, it has to be ensured that there are no database locks 
        /// due to other concurrent database connections.
        /// </summary>
        public bool UnlimitedTime { get; set; }

        public bool UseTransactionScope { get; set; }

        /// <summary>
        /// Reports a relative progress, i.e. increases the current progress by <paramref name="step"/>.
        /// </summary>
        public void ReportProgress(int step, string text)
        {
            // The form takes precedence: when it is set, the dialog is not updated. Example:
            // Progress 3 and step 2 give 5.
            if (_formToReportProgress != null)
            {
                _formToReportProgress.Status = text;
                _formToReportProgress.Progress += step;
                return;
            }
            _dialog?.Invoke((MethodInvoker) (() =>
            {
                _dialog.Progress += step;
                _dialog.ProgressText = text;
            }));
        }

        /// <summary>
        /// Explicitly reports an absolute progress, optionally resetting the current maximum progress.
        /// </summary>
        public void ReportProgress(int max, int absolute, string text)
        {
            // Unlike the relative overload, this one updates both the dialog and the form when
            // both are set.
            if (_dialog != null)
                _dialog.Invoke((MethodInvoker)(() =>
                {
                    _dialog.ProgressMax = max;
                    _dialog.Progress = absolute;
                    _dialog.ProgressText = text;
                }));
            if (_formToReportProgress != null)
            {
                _formToReportProgress.Status = text;
                _formToReportProgress.ProgressMax = max;
                _formToReportProgress.Progress = absolute;
            }
        }

        public void ResetProgress()
        {
            _dialog?.Invoke((MethodInvoker)(() =>
                                                 {
                                                     _dialog.Progress = 0;
                                                     _dialog.ProgressText = string.Empty;
                                                 }));
            if (_formToReportProgress != null)
            {
                _formToReportProgress.Progress = 0;
                _formToReportProgress.Status = string.Empty;
            }
        }

        /// <summary>
        /// Starts the <paramref name="action"/> without a progress dialog.
        /// </summary>
        public bool Start(Action action)
        {
            bool attemptsSucceeded = false;
            string systemMessage;
            // Each pass is one round of MaxAttempts tries. Another round starts only if the round
            // failed, no cancellation is pending and the user picks Retry, e.g. MaxAttempts 5 and
            // one Retry allow up to 10 runs of the action.
            do
            {
                systemMessage = string.Empty;
                try
                {
                    // StartAttempts returns true on success and false when cancelled, and it
                    // rethrows the exception from the last attempt of a round.
                    attemptsSucceeded = StartAttempts(action);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    // Only a SocketException wrapped as the inner exception adds the connection
                    // message shown in the retry prompt.
                    if (e.InnerException is SocketException)
                    {
                        systemMessage += "Es konnte keine Verbindung zum Server hergestellt werden. Entweder ist der Server nicht erreichbar oder es besteht keine Internetverbindung.";
                    }
                }
            } while (!attemptsSucceeded && !CancellationPending && AskForRetry(systemMessage));
            return attemptsSucceeded;
        }

        /// <summary>
        /// Starts the <paramref name="action"/> with a progress dialog.
        /// </summary>
        public bool StartWithProgressDialog(Action action)
        {
            bool success = false;
            // The dialog is built from ProgressMax and SupportsCancellation as they are now.
            _dialog = new DialogProgress(SupportsCancellation)
                {
                    ProgressMax = ProgressMax
                };
            _worker = new BackgroundWorker
                {
                    WorkerSupportsCancellation = _workerSupportsCancellation
                };
            _worker.DoWork += (a, b) => success = Start(action);
            _worker.RunWorkerCompleted += (a, b) => _dialog.Close();
            // The worker starts from the dialog's Load event, so work begins once the dialog is
            // shown. RunWorkerCompleted then closes the dialog, which lets ShowDialog return with
            // success already set by the worker.
            _dialog.Load += (a, b) => _worker.RunWorkerAsync();
            _dialog.Cancel += (a, b) =>
                {
                    _worker.CancelAsync();
                    Canceled = true;
                };
            _dialog.ShowDialog();
            _dialog = null;
            _worker = null;
            return success;
        }

        /// <summary>
        /// Starts the <paramref name="action"/> without a progress dialog but. Instead, the 
        /// <paramref name="formToReportProgress"/> gets the progress reports.
        /// </summary>
        public bool StartWithProgressDialog(Action action, FormStandard formToReportProgress, string finalStatusText = null)
        {
            bool success = false;
            finalStatusText = finalStatusText ?? string.Empty;
            formToReportProgress.ProgressMax = ProgressMax;
            formToReportProgress.AllowCancellation = true;
            _formToReportProgress = formToReportProgress;
            _worker = new BackgroundWorker
            {
                WorkerSupportsCancellation = _workerSupportsCancellation
            };
            _worker.DoWork += (a, b) => success = Start(action);
            // Cancelling needs a Yes in a confirmation box. It then disables further cancel
            // requests on the form before asking the worker to stop.
            EventHandler handleCancellation = (a, b) =>
            {
                if (MessageBox.Show(formToReportProgress, Properties.Resources.MessageQuestionTextCancelAction, HasActionName ? ActionName : Properties.Resources.MessageQuestionCaptionCancelAction, 
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    formToReportProgress.AllowCancellation = false;
                    _worker.CancelAsync();
                    Canceled = true;
                }
            };
            formToReportProgress.Cancel += handleCancellation;
            // Chooses the final status: finalStatusText on success, otherwise the cancel or
            // failure text, prefixed with ActionName and a space when one is set, e.g. "Export "
            // followed by the fail text.
            _worker.RunWorkerCompleted += (sender, e) =>
            {
                formToReportProgress.AllowCancellation = false;
                formToReportProgress.Progress = 0;
                if (success)
                {
                    formToReportProgress.Status = finalStatusText;
                }
                else if (Canceled)
                {
                    formToReportProgress.Status = HasActionName ? ActionName + " " + Properties.Resources.StatusTextActionCanceled : Properties.Resources.StatusTextActionCanceled;
                }
                else
                {
                    formToReportProgress.Status = HasActionName ? ActionName + " " + Properties.Resources.StatusTextActionFail : Properties.Resources.StatusTextActionFail;
                }
                // Unsubscribing keeps repeated calls on the same form from stacking cancel
                // handlers.
                formToReportProgress.Cancel -= handleCancellation;
                _formToReportProgress = null;
                _worker = null;
            };
            // The method returns right after starting the worker, without waiting for it; the
            // outcome appears in the form's Status when the worker completes.
            _worker.RunWorkerAsync();
            return success;
        }

        private bool HasActionName => !string.IsNullOrEmpty(ActionName);

        private bool AskForRetry(string message)
        {
            // QuestionRetryText and QuestionRetryCaption are format strings whose {0} receives
            // ActionName. The method returns true only when the user picks Retry.
            string text = string.Format(QuestionRetryText, ActionName);
            if (!string.IsNullOrWhiteSpace(message))
                text += Environment.NewLine + message;
            string caption = string.Format(QuestionRetryCaption, ActionName);
            bool retry = MessageBox.Show(text, caption, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Retry;
            return retry;
        }

        private bool StartAttempts(Action action)
        {
            // If MaxAttempts is 0 or less, no attempt runs and the final return false is reached.
            for (int i = 0; i < MaxAttempts; i++)
            {
                // Progress restarts from 0 at each attempt, so progress from a failed attempt does
                // not carry over.
                ResetProgress();
                try
                {
                    if (UseTransactionScope)
                    {
                        TransactionOptions options = new TransactionOptions();
                        if (UnlimitedTime)
                            options.Timeout = new TimeSpan(0);
                        using (var tran = new TransactionScope(TransactionScopeOption.Required, options))
                        {
                            action();
                            // This check comes before Complete so that a cancelled run leaves the
                            // scope uncompleted, and disposing it rolls the transaction back.
                            if (CancellationPending)
                                return false;
                            tran.Complete();
                        }
                    }
                    else
                    {
                        action();
                        if (CancellationPending)
                            return false;
                    }

                    return true;
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e);
                    // Earlier failures are only traced and retried. The last one, e.g. i = 4 when
                    // MaxAttempts is 5, is rethrown to Start.
                    if (i == MaxAttempts - 1)
                        throw;
                }
            }
            return false;
        }
    }
}
