using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaVan.MelnoFen.Lib
{
	/// <summary>
	/// Static extension class for sequences of INumberNameDescriptionObject objects
	/// </summary>
	public static class IEnumerableINumberNameDescriptionExtension
	{
		/// <summary>
		/// Find an Element by the given number
		/// </summary>
		/// <param name="number">The number to look for</param>
		/// <returns>The element or default(T) if no element containing specified number was found.</returns>
		public static T ByNumber<T>(this IEnumerable<T> source, string number)
			where T : INumberNameDescriptionObject
		{
			// Strings are compared exactly and case-sensitively. With duplicate numbers, the first
			// match is returned.
			return source.FirstOrDefault(t => t.Number == number);
		}

		/// <summary>
		/// Get the number path separated by given delimiter like '10/10/10' or '10.10.10'.
		/// </summary>
		public static string NumberPath<T>(this IEnumerable<T> source, string delimiter)
			where T : INumberNameDescriptionObject
		{
			StringBuilder sb = new StringBuilder();

			// The source is enumerated several times, so lazy sequences are evaluated again each
			// time. Example: 10, 20, 30 with "/" gives "10/20/30". An empty source gives "".
			if (source.Any())
			{
				sb.Append(source.First().Number);
			}

			foreach (var t in source.Skip(1))
			{
				sb.Append(delimiter + t.Number);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Checks wether the given Number is occupied.
		/// </summary>
		public static bool IsOccupied<T>(this IEnumerable<T> source, string number)
			where T : INumberNameDescriptionObject
		{
			return source.Any(t => t.Number == number);
		}

		/// <summary>
		/// Sorts the elements of the sequece by number
		/// </summary>
		public static IOrderedEnumerable<T> OrderByNumber<T>(this IEnumerable<T> source)
			where T : INumberNameDescriptionObject
		{
			// Numbers are sorted as strings, not numerically, so "10" comes before "9". The sort
			// is stable, so equal numbers keep their input order.
			return source.OrderBy(t => t.Number);
		}

		/// <summary>
		/// Sorts the elements of an IOrderedEnumerable by number
		/// </summary>
		public static IOrderedEnumerable<T> ThenByNumber<T>(this IOrderedEnumerable<T> source)
			where T : INumberNameDescriptionObject
		{
			// This has the same string ordering as OrderByNumber.
			return source.ThenBy(t => t.Number);
		}
	}
}
