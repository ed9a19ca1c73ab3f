/*
 * Reads a file or a text into lines and raises a progress percentage after each line. The
 * synchronous paths share one lock-guarded row list that drops empty lines and trims the rest. The
 * asynchronous path returns every line unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Properties;

namespace LanvaVan.MelnoFen.Lib
    {
    public class RowBasedFileReader : RowBasedFileProcessor, IRowBasedFileReader
        {
        #region Constructors and Destructors

        public RowBasedFileReader()
            {
            }

        public RowBasedFileReader(string file) : base(file)
            {
            // Rejects a file name for which File.Exists returns false.
            Condition.ArgumentIs(file, f => System.IO.File.Exists(file), "file", Resources.ExceptionMessageFileNotFound);
            }

        #endregion

        #region Implemented Interfaces

        #region IRowBasedFileReader

        public IEnumerable<string> Read(string text)
            {
            Condition.ArgumentIsNotNull(text, "text");

            // Progress for a text is measured against its character count instead of a file size.
            Absolute = text.Length;

            using (StringReader reader = new StringReader(text))
                {
                // Read fills the row list completely before returning, so the reader can be
                // disposed right after.
                return Read(reader);
                }
            }

        public async Task<string[]> ReadAsync(Encoding encoding)
            {
            return await ReadAllLinesAsync(encoding);
            }

        /// <summary>
        /// Reads the file with the given encoding. Any exception, such as a missing or locked file,
        /// is shown in a message box, and an empty array is returned instead.
        /// </summary>
        public IEnumerable<string> ReadFile(Encoding encoding)
            {
            try
                {
                using (StreamReader reader = new StreamReader(File, encoding))
                    {
                    return Read(reader);
                    }
                }
            catch (Exception e)
                {
                MessageBox.Show(string.Format(Resources.MessageTextReadingFileExceptionOcured, File, e.Message), Resources.MessageCaptionReadingFileExceptionOcured, MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                }

            return new string[0];
            }

        #endregion

        #endregion

        #region [Private] {Methods}

        /// <summary>
        /// Returns the shared row list itself, so a later Read clears and refills what an earlier
        /// caller received. Progress counts line characters without line breaks, so it can end
        /// below 100: for the text 'ab\ncd' (Absolute 5) the events report 40 and then 80.
        /// </summary>
        private IEnumerable<string> Read(TextReader textReader)
            {
            lock (_rows)
                {
                _rows.Clear();

                TextReader reader = TextReader.Synchronized(textReader);
                string line;
                int counter = 0;
                while ((line = reader.ReadLine()) != null)
                    {
                    counter += line.Length;

                    OnProgressNextRow((int)(100 * counter / Absolute));

                    // Only null or empty lines are skipped; a line of spaces passes this check and
                    // is added as an empty string after Trim.
                    if (!string.IsNullOrEmpty(line))
                        {
                        _rows.Add(line.Trim());
                        }
                    }
                }

            return _rows;
            }

        /// <summary>
        /// Opens the file for shared reading with asynchronous, sequential access and collects
        /// every line, empty ones included, without trimming. Progress uses the Absolute value set
        /// by the file constructor.
        /// </summary>
        private async Task<string[]> ReadAllLinesAsync(Encoding encoding)
            {
            List<string> lines = new List<string>();

            using (FileStream sourceStream = new FileStream(File, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.Asynchronous | FileOptions.SequentialScan))
                {
                using (StreamReader reader = new StreamReader(sourceStream, encoding))
                    {
                    int counter = 0;
                    string s;
                    while ((s = await reader.ReadLineAsync()) != null)
                        {
                        lines.Add(s);

                        counter += s.Length;

                        OnProgressNextRow((int)(100 * counter / Absolute));
                        }
                    }
                }

            return lines.ToArray();
            }

        #endregion

        #region Constants and Fields

        private readonly List<string> _rows = new List<string>();

        #endregion
        }
    }
