/*
 * Top-level search reply that pairs the response status with the searchresult block; Order sets
 * the write order.
 */
using Newtonsoft.Json;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class RootSearchResult
	{
		[JsonProperty("response", Order = 0)]
		public Response Response { get; set; }
		[JsonProperty("searchresult", Order = 1)]
		public SearchResult SearchResult { get; set; }
	}
}
