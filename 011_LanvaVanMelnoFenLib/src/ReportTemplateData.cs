/*
 * Holds one stored version of a print template. Number, name and description go to the base class;
 * the template text and its owning ReportTemplate are kept here and cannot change afterwards.
 */
namespace LanvaVan.MelnoFen.Lib
    {
    #region Usings

    #endregion

    public class ReportTemplateData : NumberNameDescriptionData, IReportTemplateData
        {
        #region Constructors and Destructors

        public ReportTemplateData(IReportTemplate reportTemplate, string number, string name, string description, string template) : base(number, name, description, true, true)
            {
            // The owner is required, while the template text may be null.
            Condition.ArgumentIsNotNull(reportTemplate, "reportTemplate");

            ReportTemplate = reportTemplate;
            Template = template;
            }

        #endregion

        #region Public Properties

        public IReportTemplate ReportTemplate { get; private set; }

        public string Template { get; private set; }

        #endregion
        }
    }
