using Newtonsoft.Json;
using System;
using System.Linq;

namespace LanvaVan.Documents.AdapterDmsStarke.JsonResult
{
	/// <summary>
	/// One search hit; its field values arrive as named captions rather than numbered index fields.
	/// </summary>
	public class DocumentSearchInfo
	{
		[JsonProperty("id")]
		public int Id { get; set; }

		[JsonProperty("clientid")]
		public int ClientId { get; set; }

		[JsonProperty("productid")]
		public int ProductId { get; set; }

		[JsonProperty("doctypeid")]
		public int DocTypeId { get; set; }

		[JsonProperty("yearid")]
		public int YearId { get; set; }

		[JsonProperty("caption")]
		public Caption[] Captions { get; set; }

		[JsonProperty("hasnotes")]
		public bool HasNotes { get; set; }

		[JsonProperty("haslinks")]
		public bool HasLinks { get; set; }

		[JsonProperty("pos")]
		public int Pos { get; set; }

		/// <summary>
		/// Gibt einen Wert aus den Captions anhand Caption Name zurück
		/// </summary>
		/// <param name="name">Der Name die Caption</param>
		/// <returns></returns>
		public string GetValueFromCaption(string name)
		{
			// Names are compared ignoring case, using the current culture's lower-casing; the
			// first match wins when names repeat. A caption with a null Name throws here.
			var caption = Captions.FirstOrDefault(c => c.Name.ToLower() == name.ToLower());

			if (caption == null) return string.Empty;

			// A caption that is present but has no value is also returned as an empty string.
			return caption.Value ?? string.Empty;
		}

		/// <summary>
		/// Gibt einen Wert aus den Captions anhand Caption Name zurück
		/// </summary>
		/// <param name="name">Der Name die Caption</param>
		/// <returns></returns>
		public decimal GetValueFromCaptionAsDecimal(string name)
		{
			var caption = Captions.FirstOrDefault(c => c.Name.ToLower() == name.ToLower());

			if (caption == null) return decimal.Zero;

			// Parses with the current culture; text that does not parse yields zero, the same as a
			// missing caption.
			if (!decimal.TryParse(caption.Value, out decimal result))
				return decimal.Zero;

			return result;
		}

		/// <summary>
		/// Gibt einen Wert aus den Captions anhand Caption Name zurück
		/// </summary>
		/// <param name="name">Der Name die Caption</param>
		/// <returns></returns>
		public DateTime? GetValueFromCaptionAsDateTime(string name)
		{
			var caption = Captions.FirstOrDefault(c => c.Name.ToLower() == name.ToLower());

			if (caption == null) return null;

			// Parses with the current culture; a missing or unparsable value yields null.
			if (!DateTime.TryParse(caption.Value, out DateTime result))
				return null;

			return result;
		}
	}
}
