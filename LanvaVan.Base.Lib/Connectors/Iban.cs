using System.Linq;
using IbanNet.Builders;
using IbanNet.Registry;

namespace LanvaVan.Connectors.Lib
{
    public static class Iban
    {
        /// <summary>
        /// Die deutsche IBAN aus Bankleitzahl und Kontonummer: "DE", Prüfziffern, Bankleitzahl (8),
        /// Kontonummer (10, mit Nullen aufgefüllt); leer, wenn daraus keine IBAN entsteht.
        /// </summary>
        public static string CreateIban(string bankCodeNumber, string accountNumber)
        {
            // Die Bankleitzahl hat acht Ziffern, die Kontonummer eine bis zehn.
            if (bankCodeNumber?.Length != 8 || string.IsNullOrEmpty(accountNumber) || accountNumber.Length > 10 || !(bankCodeNumber + accountNumber).All(char.IsDigit))
            {
                return string.Empty;
            }
            return new IbanBuilder().WithCountry("DE", IbanRegistry.Default).WithBankIdentifier(bankCodeNumber).WithBankAccountNumber(accountNumber).Build();
        }
    }
}
