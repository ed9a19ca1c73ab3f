/*
 * A data version of a report template that links back to its IReportTemplate and carries template
 * text and tags.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public interface IReportTemplateData : IUserCreatedObject, INumberNameDescriptionObject, ITagHolderObject
    {
        IReportTemplate ReportTemplate { get; }
        string Template { get; }
    }
}
