/*
 * Holds an editable copy of a bank contact's fields together with an id; changes do not touch the
 * contact it was built from.
 */
namespace LanvaVan.Connectors.Lib
{
    /// <summary> Die bearbeitbaren Angaben einer Bankverbindung; Create erzeugt daraus eine neue. </summary>
    public class ViewModelBankContact
    {
        public ViewModelBankContact(int id, BankContact contact)
        {
            Id = id;
            Name = contact.Name;
            Number = contact.Number;
            Bank = contact.Bank;
            BankCodeNumber = contact.BankCodeNumber;
            Bic = contact.Bic;
            Iban = contact.Iban;
            Owner = contact.Owner;
        }

        public int Id { get; }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Bank { get; set; }

        public string BankCodeNumber { get; set; }

        public string Bic { get; set; }

        public string Iban { get; set; }

        public string Owner { get; set; }

        /// <summary>
        /// The new contact gets the current field values but not Id, which exists only on this view
        /// model.
        /// </summary>
        public BankContact Create()
        {
            return new BankContact { Name = Name, Number = Number, Bank = Bank, BankCodeNumber = BankCodeNumber, Bic = Bic, Iban = Iban, Owner = Owner };
        }
    }
}
