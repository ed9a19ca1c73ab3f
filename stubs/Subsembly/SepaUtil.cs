// Stand-in for Subsembly's SEPA checks (not served), written from their callers in part 008: IBAN
// (through IbanNet), BIC and the SEPA character set.
using System.Linq;
using System.Text.RegularExpressions;
using IbanNet;

namespace Subsembly.Sepa
{
    /// <summary> Eine IBAN in elektronischer Form (ohne Leerzeichen, große Buchstaben). </summary>
    public class SepaIBAN
    {
        private static readonly IbanValidator _Validator = new IbanValidator();

        public SepaIBAN(string iban)
        {
            IBAN = (iban ?? string.Empty).Replace(" ", string.Empty).ToUpperInvariant();
        }

        public string IBAN { get; }

        /// <summary> Prüft Länderformat und Prüfziffern einer IBAN in elektronischer Form. </summary>
        public static bool IsValid(string iban) => !string.IsNullOrEmpty(iban) && _Validator.Validate(iban).IsValid;

        /// <summary> Das Land einer gültigen IBAN, sonst null. </summary>
        public static string GetCountryCode(string iban) => IsValid(iban) ? iban.Substring(0, 2) : null;

        public override string ToString() => IBAN;
    }

    /// <summary> Eine BIC: vier Buchstaben Institut, zwei Buchstaben Land, zwei Zeichen Ort, drei Zeichen Filiale (optional). </summary>
    public class SepaBIC
    {
        private static readonly Regex _Format = new Regex("^[A-Z]{6}[A-Z0-9]{2}([A-Z0-9]{3})?$");

        public SepaBIC(string bic)
        {
            BIC = bic ?? string.Empty;
        }

        internal string BIC { get; }

        public static bool IsValid(string bic) => bic != null && _Format.IsMatch(bic);

        public override string ToString() => BIC;
    }

    /// <summary> Der SEPA-Zeichensatz: a-z A-Z 0-9 / - ? : ( ) . , ' + und Leerzeichen. </summary>
    public static class SepaUtil
    {
        private const string _SPECIAL = "/-?:().,'+ ";

        public static bool CheckCharset(string text) => text.All(CheckCharset);

        public static bool CheckCharset(char c) => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || _SPECIAL.IndexOf(c) >= 0;

        public static bool IsLatin1(char c) => c <= '\u00FF';
    }
}
