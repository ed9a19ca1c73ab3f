using System;

namespace LanvaVan.MelnoFen.Lib
{
    /// <summary>
    /// Job Interface
    /// </summary>
    public interface IJob
    {
        /// <summary>
        ///     Indicates whether Job has been cancelled
        /// </summary>
        bool Cancelled { get; }

        /// <summary>
        ///     Possible Exception that may occur while job is being processes
        /// </summary>
        Exception Error { get; }

        /// <summary>
        ///     Job end time
        /// </summary>
        DateTime? End { get; }

        /// <summary>
        ///     Indicates whether job is complete - cancelled or not
        /// </summary>
        bool IsDone { get; }

        /// <summary>
        ///     Returns progress percentage in a scale of 100
        /// </summary>
        int ProgressPercentage { get; }

        /// <summary>
        ///     Job start time
        /// </summary>
        DateTime Start { get; }

        /// <summary>
        ///     Current job status
        /// </summary>
        string Status { get; }

        /// <summary>
        /// Whether Cancel has any effect on this job.
        /// </summary>
        bool CanCancel { get; }

        /// <summary>
        /// Job title
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Indicates whether cancellation was demanded
        /// </summary>
        bool CancellationPending { get; }

        /// <summary>
        ///     Event raised when job details change
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        ///     Canceles job
        /// </summary>
        void Cancel();
    }
}
