/*
 * Holds two signature flags of a User, bound by name ignoring case.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Signature
	{
		public bool CanChange { get; set; }
		public bool Exit { get; set; }
	}
}
