/*
 * Search results block holding two count fields and the matched documents under the key document,
 * each a DocumentSearchInfo whose captions carry the values.
 */
using Newtonsoft.Json;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class SearchResult
	{
		[JsonProperty("maxcountcaption", Order = 0)]
		public int MaxCountCaption { get; set; }
		[JsonProperty("maxcountdocument", Order = 1)]
		public int MaxCountDocument { get; set; }
		[JsonProperty("document", Order = 2)]
		public DocumentSearchInfo[] DocumentSearchInfos { get; set; }
	}
}
