/*
 * Shows one job's title, status text, progress and a cancel button, and refreshes them from the
 * job whenever it raises Changed. The job constructor rejects null, fills the display once, then
 * subscribes. The Disposed handler unsubscribes so the job no longer calls into a disposed
 * control. The parameterless constructor only builds the child controls and leaves Job null.
 */
using System;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
{
    public partial class ControlJobProgress : ControlStandard
    {

        #region Konstruktoren

        /// <summary>
        /// Erstellt ein Statusfenster für eine Aufgabe.
        /// </summary>
        public ControlJobProgress(IJob job)
            : this()
        {
            if (job == null)
            {
                throw new ArgumentNullException("job");
            }
            this.Job = job;
            // Filled before subscribing so the current state shows at once, without waiting for
            // the first Changed event.
            this.UpdateValues();
            this.Job.Changed += new EventHandler(this.Job_Changed);
        }

        public ControlJobProgress()
        {
            // Job is still null here, so UpdateValues must not run until a job is assigned.
            this.InitializeComponent();
            this.Disposed += new EventHandler(ControlJobProgress_Disposed);
        }

        #endregion

        #region Eigenschaften

        public IJob Job { get; private set; }

        #endregion

        #region Methoden

        void ControlJobProgress_Disposed(object sender, EventArgs e)
        {
            if (this.Job != null)
            {
                // A new delegate for the same method and instance matches the subscribed one, so
                // this removes it.
                this.Job.Changed -= new EventHandler(Job_Changed);
            }
        }

        void Job_Changed(object sender, EventArgs e)
        {
            this.UpdateValues();
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            if (this.Job != null && this.Job.CanCancel)
            {
                this.Job.Cancel();
            }
        }


        /// <summary>
        /// Gibt den Statuswert des Jobs aus.
        /// </summary>
        private string GetTextForJobStatus()
        {
            // A running job shows its own status, or the pending-cancellation text once
            // cancellation is requested. A finished job shows its end time.
            if (!this.Job.IsDone)
            {
                if (!this.Job.CancellationPending)
                {
                    return this.Job.Status;  // Normaler Statuswert
                }
                else
                {
                    return Resources.JobStatusCancellationPending;  // Job wird gerade gestoppt
                }
            }
            else
            {
                // Job ist beendet
                string time = this.Job.End.Value.ToLongTimeString();
                // An error takes precedence over the Cancelled flag.
                if (this.Job.Error != null)
                {
                    return string.Format(Resources.JobStatusExceptionOccured, time, this.Job.Error.Message);  // Beendet mit Fehler zum angegebenen Zeitpunkt
                }
                else
                {
                    return string.Format(
                        this.Job.Cancelled ? Resources.JobStatusCancelTime : Resources.JobStatusFinishTime,
                        time
                    );
                }
            }
        }
        
        /// <summary>
        /// Aktualisiert die Darstellung.
        /// </summary>
        private void UpdateValues()
        {
            this._labelTitle.Text = this.Job.Title;
            this._labelStatus.Text = this.GetTextForJobStatus();
            // The designer leaves the bar's range at its default of 0 to 100, so
            // ProgressPercentage must stay within it.
            this._progressBar.Value = this.Job.ProgressPercentage;
            this._progressBar.Visible = !this.Job.IsDone;
            this._buttonCancel.Visible = this.Job.CanCancel;
        }

        #endregion

    }
}
