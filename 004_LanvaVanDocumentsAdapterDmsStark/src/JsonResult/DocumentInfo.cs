/*
 * Holds one document's metadata bound from JSON, with indexes read from the key index and rights
 * from the key right. Each GetValueFromIndex method takes the first Index whose Id equals idx and
 * converts its untyped Value to a string, number, date, nested array entry or list item. A missing
 * index gives an empty, zero or null result, so callers cannot tell it apart from an unusable
 * value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	public class DocumentInfo
	{
		public int ClientId { get; set; }
		public int CurrentVersion { get; set; }
		public string DocTypeCaption { get; set; }
		public int DocTypeId { get; set; }
		public int FileSize { get; set; }
		public int FileType { get; set; }
		public bool HasAttachments { get; set; }
		public bool HasLinks { get; set; }
		public bool HasNotes { get; set; }
		public bool HasTemplate { get; set; }
		public int Id { get; set; }
		[JsonProperty("index")]
		public List<Index> Indexes { get; set; }
		public int ProductId { get; set; }
		[JsonProperty("right")]
		public Right Right { get; set; }
		public int YearId { get; set; }

		/// <summary>
		/// Gibt den Wert des Indexes einer Arryrespose zurück
		/// Die Werte werden aktuell in einer 0 indizierten Arrayliste gespeichert
		/// </summary>
		/// <param name="idx">Der Index des Wertes</param>
		/// <param name="arrayIdx">Der Index (0 basierend) des Arrays</param>
		/// <returns></returns>
		public string GetValueFromIndexArrayAsString(int idx, int arrayIdx)
		{
			// Only the lower bound is checked here; the upper bound is checked against the array
			// below.
			Condition.ArgumentIs(arrayIdx, i => i >= 0, "arrayIdx", "");

			var index = Indexes.FirstOrDefault(i => i.Id == idx);
			if (index == null) return string.Empty;

			// For example, with [["A","x"],["B","y"]], arrayIdx 1 returns "B", while arrayIdx 2
			// fails 2 <= 1 and returns empty.
			if (index.Value is JArray array && arrayIdx <= array.Count - 1)
			{
				array[arrayIdx][0].Value<string>();
				return array[arrayIdx].First.Value<string>();
			}

			return string.Empty;
		}

		public string[] GetValueFromIndexAsAsStringArray(int idx, int subIndex)
		{
			var list = new List<string>();
			var index = Indexes.FirstOrDefault(i => i.Id == idx);
			if (index == null) return list.ToArray();

			if (index.Value is JArray array)
			{
				foreach (var item in array)
				{
					// Takes position subIndex of each row, so [["A","x"],["B","y"]] with subIndex
					// 1 gives ["x","y"].
					list.Add(item[subIndex].Value<string>());
				}
			}

			return list.ToArray();
		}

		public DateTime? GetValueFromIndexAsDate(int idx)
		{
			var index = Indexes.FirstOrDefault(i => i.Id == idx);
			if (index == null) return null;

			// The cast needs Value to be a string or null; a null Value or text that does not
			// parse gives null.
			if (DateTime.TryParse((string)index.Value, out DateTime result))
			{
				return result;
			}
			else
				return null;
		}

		public decimal GetValueFromIndexAsDecimal(int idx)
		{
			var index = Indexes.FirstOrDefault(i => i.Id == idx);
			if (index == null) return decimal.Zero;

			if (decimal.TryParse((string)index.Value, out decimal result))
			{
				return result;
			}
			else
				return decimal.Zero;
		}

		public int GetValueFromIndexAsInt(int idx)
		{
			var index = Indexes.FirstOrDefault(i => i.Id == idx);
			if (index == null) return 0;

			if (int.TryParse((string)index.Value, out int result))
			{
				return result;
			}
			else
				return 0;
		}

		public string GetValueFromIndexAsString(int idx)
		{
			var index = Indexes.FirstOrDefault(i => i.Id == idx);
			if (index == null) return string.Empty;

			// An existing entry with a null Value returns null, not an empty string.
			return (string)index.Value;
		}

		public string GetValueFromIndexMappedToListAsString(int idx, string[] listItems)
		{
			var index = Indexes.FirstOrDefault(i => i.Id == idx);
			if (index == null) return string.Empty;

			try
			{
				// Unboxing works only for a boxed long; any other type, a null Value or a null
				// listItems throws and falls to the catch.
				long itemIndex = (long)index.Value; // listindex for attribute

				// With three listItems, a Value of 2 returns listItems[2], while 3 or -1 returns
				// empty.
				if (itemIndex < 0 || itemIndex > listItems.Length - 1)
				{
					return string.Empty;
				}

				return listItems[itemIndex];
			}
			catch
			{
				return string.Empty;
			}
		}
	}
}
