/*
 * Describes login account details; without JsonProperty attributes, Newtonsoft matches these
 * properties to JSON keys ignoring case.
 */
using System;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Login
	{
		public bool Dms { get; set; }
		public string DmsAccountName { get; set; }
		public DateTime Lastseen { get; set; }
		public bool Windows { get; set; }
		public string WindowsAccountId { get; set; }
		public string WindowsAccountName { get; set; }
	}
}
