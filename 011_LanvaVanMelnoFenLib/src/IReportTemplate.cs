/*
 * Report template contract: versioned over IReportTemplateData, user-deletable and carrying
 * number, name and description, plus Key, Template text and HasTemplate.
 */
namespace LanvaVan.MelnoFen.Lib
{
    public interface IReportTemplate : IVersionedDataObject<IReportTemplateData>, IUserDeletableObject, INumberNameDescriptionObject
    {
        string Key { get; }
        string Template { get; }
        bool HasTemplate { get; }
    }
}
