/*
 * Status block shared by the login, document and search replies, holding a code, a message and
 * system.
 */
namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Response
	{
		public system System { get; set; }
		public int Code { get; set; }
		public string Message { get; set; }
	}
}
