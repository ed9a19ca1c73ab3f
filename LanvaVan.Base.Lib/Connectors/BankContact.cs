using System.Linq;

namespace LanvaVan.Connectors.Lib
{
    /// <summary> Eine Bankverbindung: Kontoname und -nummer mit Bankleitzahl oder IBAN und BIC, dazu Bank und Inhaber. </summary>
    public class BankContact
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public string Bank { get; set; }

        public string BankCodeNumber { get; set; }

        public string Bic { get; set; }

        public string Iban { get; set; }

        public string Owner { get; set; }

        /// <summary> Gleich sind Bankverbindungen mit gleichen Angaben. </summary>
        public override bool Equals(object obj)
        {
            return obj is BankContact other && Name == other.Name && Number == other.Number && Bank == other.Bank && BankCodeNumber == other.BankCodeNumber &&
                   Bic == other.Bic && Iban == other.Iban && Owner == other.Owner;
        }

        public override int GetHashCode()
        {
            return new[] { Name, Number, Bank, BankCodeNumber, Bic, Iban, Owner }.Aggregate(17, (hash, value) => hash * 397 ^ (value?.GetHashCode() ?? 0));
        }
    }
}
