/*
 * Top-level document reply; Order affects only serialization and writes response before document.
 */
using Newtonsoft.Json;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class RootDocumentInfoResult
	{
		[JsonProperty("document", Order = 1)]
		public DocumentInfo DocumentInfo { get; set; }
		[JsonProperty("response", Order = 0)]
		public Response Response { get; set; }
	}
}
