/*
 * Maps assessments to and from stored rows that hold only number, name and description;
 * ObjectToInsertParams returns these three values in the order of the base constructor's column
 * names.
 */
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    public class PluginModelAssessment : PluginModelStored<Assessment>
    {
        public PluginModelAssessment()
            : base("assessment", null, "number:text", "name:text", "description:text")
        {
        }

        protected override Assessment RowToObject()
        {
            var assessment = new Assessment();
            assessment.Add(ReadNumberNameDescription());
            return assessment;
        }

        protected override object[] ObjectToInsertParams(Assessment assessment) => new object[] { assessment.Number, assessment.Name, assessment.Description };
    }
}
