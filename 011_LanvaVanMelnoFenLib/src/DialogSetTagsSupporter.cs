/*
 * Lets the user pick tags for a control in a DialogSelectTags dialog and writes the choice back to
 * the control's DisplayTags text only after OK.
 */
using System.Linq;
using System.Windows.Forms;
using LanvaVan.MelnoFen.Lib.Interfaces;

namespace LanvaVan.MelnoFen.Lib
{
	public static class DialogSetTagsSupporter
	{
		public static void AssignTags(IControlDisplayTags control, Tag[] fixedTags, Tag[] allTags)
		{
			Tag[] checkedTags = NumberNameDescriptionData.CreateTags(control.DisplayTags).ToArray();
			// Union drops duplicates, so a tag that is already checked, fixed or known appears
			// once; the list is sorted by name, then value.
			Tag[] tags = checkedTags.Union(fixedTags).Union(allTags).OrderBy(t => t.Name).ThenBy(t => t.Value).ToArray();
			Tag[] tagsWithValue = tags.Except(fixedTags).Where(t => t.HasValue).ToArray();

			var dlg = new DialogSelectTags();
			dlg.Add(tags, tagsWithValue);
			dlg.SetChecked(checkedTags);

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				UpdateDisplayedRawTags(dlg.GetCheckedTags().ToArray(), control);
			}
		}

		private static void UpdateDisplayedRawTags(Tag[] newTags, IControlDisplayTags control)
		{
			string tags = NumberNameDescriptionData.TagsToString(newTags);

			// Skips the assignment when the text is unchanged.
			if (tags != control.DisplayTags)
			{
				control.DisplayTags = tags;
			}
		}
	}
}
