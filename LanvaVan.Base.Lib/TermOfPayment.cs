/*
 * Holds one payment term as a day count and a discount percentage, parses a semicolon-separated
 * list of such terms into instances sorted by days, and formats single terms or whole lists as
 * display text.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Zahlungsbedingung: Tage ab Fristbeginn und Skonto in Prozent (0 = netto). </summary>
    public class TermOfPayment
    {
        public TermOfPayment(int days, decimal discount)
        {
            Days = days;
            Discount = discount;
        }

        public int Days { get; }

        public decimal Discount { get; }

        /// <summary> Liest Bedingungen der Form "14:2;30:0" (Tage:Skonto). </summary>
        public static IEnumerable<TermOfPayment> Parse(string terms)
        {
            // A null or empty string gives an empty list, and "30:0;14:2" yields the 14-day term
            // first. Each entry needs an integer before the colon, and the discount is read with
            // invariant culture, so "2.5" means two and a half percent.
            return (terms ?? string.Empty).Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
                                          .Select(t => t.Split(':'))
                                          .Select(p => new TermOfPayment(int.Parse(p[0]), decimal.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture)))
                                          .OrderBy(t => t.Days)
                                          .ToList();
        }

        public override string ToString()
        {
            // A zero discount prints as "30 Tage netto"; otherwise the format 0.## shows at most
            // two decimals and drops trailing zeros.
            return Discount == 0 ? $"{Days} Tage netto" : $"{Days} Tage {Discount:0.##} %";
        }

        public static string ToString(IEnumerable<TermOfPayment> terms)
        {
            return string.Join(", ", terms.Select(t => t.ToString()));
        }
    }
}
