/*
 * Base for classes that process a file row by row and report progress as a percentage through
 * ProgressNextRow.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    public abstract class RowBasedFileProcessor : IRowBasedFileProcessor
        {
        #region Fields

        /// <summary>
        /// Total size used as the denominator for progress percentages. The file constructor sets
        /// it to the file length in bytes, and derived readers may replace it, as Read(string) does
        /// with the text length. It stays 0 with the parameterless constructor.
        /// </summary>
        protected long Absolute;

        #endregion

        #region Constructors and Destructors

        protected RowBasedFileProcessor()
            {
            }

        /// <summary>
        /// FileInfo.Length throws when the file does not exist, so a missing file already fails
        /// here.
        /// </summary>
        protected RowBasedFileProcessor(string file)
            {
            Condition.ArgumentIsNotNull(file, "file", Resources.ExceptionMessageFileIsNull);

            File = file;

            FileInfo fileInfo = new FileInfo(File);
            Absolute = fileInfo.Length;
            }

        #endregion

        #region Implemented Interfaces

        #region IRowBasedFileProcessor

        public string File { get; }

        public event EventHandler<TypedEventArgs<int>> ProgressNextRow;

        #endregion

        #endregion

        #region [Protected] {Methods}

        // ReSharper disable once ExceptionNotDocumented
        protected void OnProgressNextRow(int percent)
            {
            // Handlers run synchronously on the calling thread, once per row.
            ProgressNextRow?.Invoke(this, new TypedEventArgs<int>(percent));
            }

        #endregion
        }
    }
