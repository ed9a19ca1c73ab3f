// Stand-in bank (stubs/Bank): an account with its booked movements, kept as one XML file per account
// in the bank's data folder, named after the IBAN.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Bank.Stub
{
    [XmlRoot("Account")]
    public class BankAccount
    {
        [XmlAttribute("iban")] public string Iban { get; set; }
        [XmlAttribute("bic")] public string Bic { get; set; }
        [XmlAttribute("bankCode")] public string BankCode { get; set; }
        [XmlAttribute("number")] public string Number { get; set; }
        [XmlAttribute("owner")] public string Owner { get; set; }
        [XmlAttribute("currency")] public string Currency { get; set; } = "EUR";

        /// <summary> Der Saldo vor der ersten Bewegung. </summary>
        [XmlAttribute("openingBalance")] public decimal OpeningBalance { get; set; }

        [XmlElement("Movement")] public List<BankAccountMovement> Movements { get; set; } = new List<BankAccountMovement>();
    }

    /// <summary> Eine gebuchte Bewegung: Betrag mit Vorzeichen (Gutschrift positiv), Gegenseite und SEPA-Angaben. </summary>
    public class BankAccountMovement
    {
        [XmlAttribute("entryDate", DataType = "date")] public DateTime EntryDate { get; set; }
        [XmlAttribute("valueDate", DataType = "date")] public DateTime ValueDate { get; set; }
        [XmlAttribute("amount")] public decimal Amount { get; set; }
        [XmlAttribute("name")] public string Name { get; set; } = string.Empty;
        [XmlAttribute("iban")] public string Iban { get; set; } = string.Empty;
        [XmlAttribute("bic")] public string Bic { get; set; } = string.Empty;
        [XmlAttribute("endToEndId")] public string EndToEndId { get; set; } = string.Empty;
        [XmlAttribute("mandate")] public string Mandate { get; set; } = string.Empty;
        [XmlAttribute("creditor")] public string Creditor { get; set; } = string.Empty;
        [XmlAttribute("entryText")] public string EntryText { get; set; } = string.Empty;
        [XmlAttribute("primaNota")] public string PrimaNota { get; set; } = string.Empty;
        [XmlAttribute("purpose")] public string Purpose { get; set; } = string.Empty;
    }
}
