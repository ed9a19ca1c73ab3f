/*
 * Binds one caption entry from the lowercase JSON keys name, value and type.
 */
using Newtonsoft.Json;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Caption
	{
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("value")]
		public string Value { get; set; }
		[JsonProperty("type")]
		public int Type { get; set; }
	}
}
