using System;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	///     Service which process a rowbased file (lines are separated by crlf, no multiline support)
	/// </summary>
	public interface IRowBasedFileProcessor
	{
        /// <summary>
        /// Raised for each row, carrying the row number.
        /// </summary>
        event EventHandler<TypedEventArgs<int>> ProgressNextRow;

        /// <summary>
        /// Path of the file being processed.
        /// </summary>
        string File { get; }
    }
}
