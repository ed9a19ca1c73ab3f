/*
 * Turns a validation result into text: the header, then per rejected circle one line with
 * accounting date in the current culture's short format, document number, text and its distinct
 * reasons joined by spaces.
 */
using System;
using System.Linq;
using System.Text;

namespace LanvaVan.Base.Lib
{
    public static class AccountingCircleBookingValidatorMessageBuilder
    {
        /// <summary> Die Überschrift und je nicht buchbarem Kreis eine Zeile mit den Gründen. </summary>
        public static string NotAllowToBookToString(AccountingCircleBookingValidatorResult result, string header)
        {
            var builder = new StringBuilder(header);
            foreach (var error in result.Errors)
            {
                // Distinct drops identical reasons, e.g. two rows of equal amount that both lack a
                // main account on the same side.
                builder.Append(Environment.NewLine)
                       .Append($"{error.Key.AccountingDate:d} {error.Key.DocumentNumber} {error.Key.Text}: ")
                       .Append(string.Join(" ", error.Value.Distinct()));
            }
            return builder.ToString();
        }
    }
}
