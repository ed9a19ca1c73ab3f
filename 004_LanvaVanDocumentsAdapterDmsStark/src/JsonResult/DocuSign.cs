/*
 * Carries two account values, which Newtonsoft binds by property name, ignoring case.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class DocuSign
	{
		public bool Testaccount { get; set; }
		public string Userid { get; set; }
	}
}
