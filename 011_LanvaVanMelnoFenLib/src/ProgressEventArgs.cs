/*
 * Carries a progress value, its maximum and an optional text to event handlers; only the text can
 * change after construction.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    public class ProgressEventArgs : EventArgs
        {
        #region Constructors and Destructors

        public ProgressEventArgs(int progressMax, int progress, string text = null)
            {
            ProgressMax = progressMax;
            Progress = progress;

            // A null text is stored as an empty string, so handlers need not check for null.
            Text = text ?? string.Empty;
            }

        #endregion

        #region Public Properties

        public int Progress { get; private set; }

        public int ProgressMax { get; private set; }

        public string Text { get; set; }

        #endregion
        }
    }
