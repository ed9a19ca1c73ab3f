/*
 * Pairs an Id with an untyped Value that DocumentInfo reads as a string, a long or a JArray.
 */
using System;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class Index
	{
		public int Id { get; set; }
		public object Value { get; set; }
	}
}
