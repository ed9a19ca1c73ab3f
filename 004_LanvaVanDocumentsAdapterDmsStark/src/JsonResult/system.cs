/*
 * Lowercase-named type nested in Response, carrying Version, a Timestamp string and Session.
 */
using System;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class system
	{
		public string Version { get; set; }
		public string Timestamp { get; set; }
		public Session Session { get; set; }
	}
}
