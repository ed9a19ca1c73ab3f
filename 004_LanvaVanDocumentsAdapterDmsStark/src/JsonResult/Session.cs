/*
 * Session settings nested in system, holding only a Timeout value.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Session
	{
		public int Timeout { get; set; }
	}
}
