/*
 * Rights block of a DocumentInfo, read from its right key; it holds one flag.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Right
	{
		public bool Export { get; set; }
	}
}
