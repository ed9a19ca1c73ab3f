/*
 * Represents a print template identified by a fixed key, whose template text comes from the latest
 * stored data version.
 */
using System;
using System.Diagnostics;

namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    [DebuggerDisplay("Druckvorlage {Id} ({Key}, {Name})")]
    public class ReportTemplate : NumberNameDescriptionObject<IReportTemplateData>, IReportTemplate
        {
        #region Constructors and Destructors

        public ReportTemplate(string key)
            {
            // Null and empty keys are both rejected, each with ArgumentNullException.
            if (string.IsNullOrEmpty(key))
                {
                throw new ArgumentNullException(nameof(key));
                }

            Key = key;
            }

        #endregion

        #region Public Properties

        public bool HasTemplate
            {
            get
                {
                // Whitespace-only text counts as no template.
                return !string.IsNullOrWhiteSpace(Template);
                }
            }

        public string Key { get; private set; }

        public string Template
            {
            get
                {
                // string.Empty is passed to FromLastData as the fallback value.
                return FromLastData(t => t.Template, string.Empty);
                }
            }

        #endregion

        #region [Public] {Methods}

        /// <summary>
        /// Compares the character count with MAX_REPORT_SIZE, which is 1048576 = 1024 × 1024
        /// characters. A length equal to the limit passes, and a null template throws.
        /// </summary>
        public static bool ValidateMaxLength(string template)
            {
            return template.Length <= MAX_REPORT_SIZE;
            }

        #endregion

        #region Constants and Fields

        public const int MAX_REPORT_SIZE = 1048576;

        #endregion
        }
    }
