/*
 * Fills empty fields of an editable bank contact: bank code and account number from a German IBAN,
 * then IBAN, BIC and bank name from the bank code.
 */
namespace LanvaVan.Connectors.Lib
{
    /// <summary> Ergänzt fehlende Angaben einer deutschen Bankverbindung aus IBAN, Bankleitzahl und Bankverzeichnis. </summary>
    public class AssistantBankContact
    {
        public void Complete(ViewModelBankContact contact)
        {
            // Eine deutsche IBAN enthält ab Stelle 5 die Bankleitzahl (8) und ab Stelle 13 die Kontonummer (10).
            if (!string.IsNullOrWhiteSpace(contact.Iban) && contact.Iban.StartsWith("DE") && contact.Iban.Length == 22)
            {
                if (string.IsNullOrWhiteSpace(contact.BankCodeNumber))
                {
                    // Fields already filled are kept; an IBAN with spaces or of another length is
                    // not split.
                    contact.BankCodeNumber = contact.Iban.Substring(4, 8);
                }
                if (string.IsNullOrWhiteSpace(contact.Number))
                {
                    contact.Number = contact.Iban.Substring(12, 10);
                }
            }
            if (string.IsNullOrWhiteSpace(contact.BankCodeNumber))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(contact.Iban) && !string.IsNullOrWhiteSpace(contact.Number))
            {
                // CreateIban returns an empty string when the digits do not fit, and that empty
                // string is then stored in Iban.
                contact.Iban = Iban.CreateIban(contact.BankCodeNumber, contact.Number);
            }
            if (string.IsNullOrWhiteSpace(contact.Bic))
            {
                // If the directory has no entry, the field keeps its previous blank value.
                contact.Bic = GermanBank.GetBicByBankCodeNumber(contact.BankCodeNumber) ?? contact.Bic;
            }
            if (string.IsNullOrWhiteSpace(contact.Bank))
            {
                contact.Bank = GermanBank.GetNameByBankCodeNumber(contact.BankCodeNumber) ?? contact.Bank;
            }
        }
    }
}
