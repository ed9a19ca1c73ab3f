/*
 * Formats and converts amounts of one currency, using German number formatting with the given
 * symbol and number of decimals.
 */
using System;
using System.Globalization;
using LanvaVan.MelnoFen.Lib;

namespace LanvaVan.Base.Lib
{
    /// <summary> Eine Buchungswährung mit Symbol und Nachkommastellen. </summary>
    public class AccountingUnit : NumberNameDescriptionObject<NumberNameDescriptionData>, IAccountingUnit
    {
        public AccountingUnit(string currencySymbol, int decimals, bool isDefault)
        {
            // The culture's own NumberFormat is read-only, so it is cloned before symbol and
            // decimals are set.
            NumberFormatInfo = (NumberFormatInfo)CultureInfo.GetCultureInfo("de-DE").NumberFormat.Clone();
            NumberFormatInfo.CurrencySymbol = currencySymbol;
            NumberFormatInfo.CurrencyDecimalDigits = decimals;
            IsDefault = isDefault;
        }

        public bool IsDefault { get; }

        public NumberFormatInfo NumberFormatInfo { get; }

        /// <summary>
        /// With 2 decimals the factor is 100: Convert(1234) gives 12.34, and Convert(12.345m) gives
        /// 1234.5, rounded away from zero to 1235.
        /// </summary>
        private decimal Factor => (decimal)Math.Pow(10, NumberFormatInfo.CurrencyDecimalDigits);

        public decimal Convert(int amountMinorUnits)
        {
            return amountMinorUnits / Factor;
        }

        public int Convert(decimal amount)
        {
            return (int)Math.Round(amount * Factor, MidpointRounding.AwayFromZero);
        }

        public string ToString(decimal amount)
        {
            return amount.ToString("C", NumberFormatInfo);
        }
    }
}
