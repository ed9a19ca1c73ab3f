// Stand-in for Subsembly's SEPA payment initiation (not served), written from its callers in part
// 008: credit transfer (pain.001) and direct debit (pain.008) with their payment and transaction
// information, written as XML by SepaDocument.Save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Subsembly.Sepa
{
    public abstract class SepaPaymentInitiation : SepaMessage
    {
        private readonly string _root;

        protected SepaPaymentInitiation(string root)
        {
            _root = root;
        }

        public SepaParty InitiatingParty { get; } = new SepaParty();

        public abstract SepaPaymentInformation NewPaymentInformation();

        internal abstract IEnumerable<SepaPaymentInformation> Informations { get; }

        internal XElement Write(XNamespace ns)
        {
            var transactions = Informations.SelectMany(i => i.Transactions).ToList();
            var messageId = "LANVAVAN-" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            return new XElement(ns + _root,
                new XElement(ns + "GrpHdr",
                    new XElement(ns + "MsgId", messageId),
                    new XElement(ns + "CreDtTm", DateTime.Now.ToString("s")),
                    new XElement(ns + "NbOfTxs", transactions.Count),
                    new XElement(ns + "CtrlSum", Amount(transactions.Sum(t => t.Amount))),
                    new XElement(ns + "InitgPty", new XElement(ns + "Nm", InitiatingParty.Name))),
                Informations.Select((i, index) => i.Write(ns, messageId + "-" + (index + 1))));
        }

        internal static string Amount(decimal amount) => amount.ToString("0.00", CultureInfo.InvariantCulture);

        internal static XElement Account(XNamespace ns, string name, SepaIBAN iban) => new XElement(ns + name, new XElement(ns + "Id", new XElement(ns + "IBAN", iban.IBAN)));

        internal static XElement Agent(XNamespace ns, string name, SepaBIC bic) => new XElement(ns + name, new XElement(ns + "FinInstnId", new XElement(ns + "BIC", bic.BIC)));

        internal static XElement Remittance(XNamespace ns, string text) => string.IsNullOrEmpty(text) ? null : new XElement(ns + "RmtInf", new XElement(ns + "Ustrd", text));
    }

    public abstract class SepaPaymentInformation
    {
        public SepaTriState BatchBooking { get; set; }

        public abstract SepaTransactionInformation NewTransactionInformation();

        internal abstract IEnumerable<SepaTransactionInformation> Transactions { get; }

        internal abstract XElement Write(XNamespace ns, string id);

        protected IEnumerable<XElement> Header(XNamespace ns, string id, string method)
        {
            yield return new XElement(ns + "PmtInfId", id);
            yield return new XElement(ns + "PmtMtd", method);
            yield return new XElement(ns + "BtchBookg", BatchBooking == SepaTriState.True ? "true" : "false");
            yield return new XElement(ns + "NbOfTxs", Transactions.Count());
            yield return new XElement(ns + "CtrlSum", SepaPaymentInitiation.Amount(Transactions.Sum(t => t.Amount)));
        }
    }

    public abstract class SepaTransactionInformation
    {
        public decimal Amount { get; set; }

        public string RemittanceInformation { get; set; }

        public string EndToEndId { get; set; }

        internal abstract XElement Write(XNamespace ns);
    }

    public class SepaCreditTransferPaymentInitiation : SepaPaymentInitiation
    {
        public SepaCreditTransferPaymentInitiation() : base("CstmrCdtTrfInitn")
        {
        }

        public IList<SepaCreditTransferPaymentInformation> PaymentInformations { get; } = new List<SepaCreditTransferPaymentInformation>();

        internal override IEnumerable<SepaPaymentInformation> Informations => PaymentInformations;

        public override SepaPaymentInformation NewPaymentInformation() => new SepaCreditTransferPaymentInformation();
    }

    public class SepaCreditTransferPaymentInformation : SepaPaymentInformation
    {
        public SepaParty Debtor { get; } = new SepaParty();
        public SepaIBAN DebtorAccountIBAN { get; set; }
        public SepaBIC DebtorAgentBIC { get; set; }
        public DateTime RequestedExecutionDate { get; set; }
        public IList<SepaCreditTransferTransactionInformation> TransactionInformations { get; } = new List<SepaCreditTransferTransactionInformation>();

        internal override IEnumerable<SepaTransactionInformation> Transactions => TransactionInformations;

        public override SepaTransactionInformation NewTransactionInformation() => new SepaCreditTransferTransactionInformation();

        internal override XElement Write(XNamespace ns, string id)
        {
            return new XElement(ns + "PmtInf",
                Header(ns, id, "TRF"),
                new XElement(ns + "PmtTpInf", new XElement(ns + "SvcLvl", new XElement(ns + "Cd", "SEPA"))),
                new XElement(ns + "ReqdExctnDt", RequestedExecutionDate.ToString("yyyy-MM-dd")),
                new XElement(ns + "Dbtr", new XElement(ns + "Nm", Debtor.Name)),
                SepaPaymentInitiation.Account(ns, "DbtrAcct", DebtorAccountIBAN),
                SepaPaymentInitiation.Agent(ns, "DbtrAgt", DebtorAgentBIC),
                new XElement(ns + "ChrgBr", "SLEV"),
                TransactionInformations.Select(t => t.Write(ns)));
        }
    }

    public class SepaCreditTransferTransactionInformation : SepaTransactionInformation
    {
        public SepaParty Creditor { get; } = new SepaParty();
        public SepaIBAN CreditorAccountIBAN { get; set; }
        public SepaBIC CreditorAgentBIC { get; set; }

        /// <summary> Der Zahlungszweck nach ISO 20022, z. B. "SALA" für Gehalt; leer, wenn keiner. </summary>
        public string PurposeCode { get; set; }

        internal override XElement Write(XNamespace ns)
        {
            return new XElement(ns + "CdtTrfTxInf",
                new XElement(ns + "PmtId", new XElement(ns + "EndToEndId", EndToEndId)),
                new XElement(ns + "Amt", new XElement(ns + "InstdAmt", new XAttribute("Ccy", "EUR"), SepaPaymentInitiation.Amount(Amount))),
                SepaPaymentInitiation.Agent(ns, "CdtrAgt", CreditorAgentBIC),
                new XElement(ns + "Cdtr", new XElement(ns + "Nm", Creditor.Name)),
                SepaPaymentInitiation.Account(ns, "CdtrAcct", CreditorAccountIBAN),
                string.IsNullOrEmpty(PurposeCode) ? null : new XElement(ns + "Purp", new XElement(ns + "Cd", PurposeCode)),
                SepaPaymentInitiation.Remittance(ns, RemittanceInformation));
        }
    }

    public class SepaDirectDebitPaymentInitiation : SepaPaymentInitiation
    {
        public SepaDirectDebitPaymentInitiation() : base("CstmrDrctDbtInitn")
        {
        }

        public IList<SepaDirectDebitPaymentInformation> PaymentInformations { get; } = new List<SepaDirectDebitPaymentInformation>();

        internal override IEnumerable<SepaPaymentInformation> Informations => PaymentInformations;

        public override SepaPaymentInformation NewPaymentInformation() => new SepaDirectDebitPaymentInformation();
    }

    /// <summary> Eine SEPA-Basislastschrift (CORE), wiederkehrend (RCUR). </summary>
    public class SepaDirectDebitPaymentInformation : SepaPaymentInformation
    {
        public SepaParty Creditor { get; } = new SepaParty();
        public SepaIBAN CreditorAccountIBAN { get; set; }
        public SepaBIC CreditorAgentBIC { get; set; }
        public DateTime RequestedCollectionDate { get; set; }
        public IList<SepaDirectDebitTransactionInformation> TransactionInformations { get; } = new List<SepaDirectDebitTransactionInformation>();

        internal override IEnumerable<SepaTransactionInformation> Transactions => TransactionInformations;

        public override SepaTransactionInformation NewTransactionInformation() => new SepaDirectDebitTransactionInformation();

        internal override XElement Write(XNamespace ns, string id)
        {
            return new XElement(ns + "PmtInf",
                Header(ns, id, "DD"),
                new XElement(ns + "PmtTpInf",
                    new XElement(ns + "SvcLvl", new XElement(ns + "Cd", "SEPA")),
                    new XElement(ns + "LclInstrm", new XElement(ns + "Cd", "CORE")),
                    new XElement(ns + "SeqTp", "RCUR")),
                new XElement(ns + "ReqdColltnDt", RequestedCollectionDate.ToString("yyyy-MM-dd")),
                new XElement(ns + "Cdtr", new XElement(ns + "Nm", Creditor.Name)),
                SepaPaymentInitiation.Account(ns, "CdtrAcct", CreditorAccountIBAN),
                SepaPaymentInitiation.Agent(ns, "CdtrAgt", CreditorAgentBIC),
                new XElement(ns + "ChrgBr", "SLEV"),
                TransactionInformations.Select(t => t.Write(ns)));
        }
    }

    public class SepaDirectDebitTransactionInformation : SepaTransactionInformation
    {
        public SepaParty Debtor { get; } = new SepaParty();
        public SepaIBAN DebtorAccountIBAN { get; set; }
        public SepaBIC DebtorAgentBIC { get; set; }
        public string MandateIdentification { get; set; }
        public DateTime MandateDateOfSignature { get; set; }
        public string CreditorSchemeIdentification { get; set; }

        internal override XElement Write(XNamespace ns)
        {
            return new XElement(ns + "DrctDbtTxInf",
                new XElement(ns + "PmtId", new XElement(ns + "EndToEndId", EndToEndId)),
                new XElement(ns + "InstdAmt", new XAttribute("Ccy", "EUR"), SepaPaymentInitiation.Amount(Amount)),
                new XElement(ns + "DrctDbtTx",
                    new XElement(ns + "MndtRltdInf",
                        new XElement(ns + "MndtId", MandateIdentification),
                        new XElement(ns + "DtOfSgntr", MandateDateOfSignature.ToString("yyyy-MM-dd"))),
                    new XElement(ns + "CdtrSchmeId", new XElement(ns + "Id", new XElement(ns + "PrvtId", new XElement(ns + "Othr",
                        new XElement(ns + "Id", CreditorSchemeIdentification),
                        new XElement(ns + "SchmeNm", new XElement(ns + "Prtry", "SEPA"))))))),
                SepaPaymentInitiation.Agent(ns, "DbtrAgt", DebtorAgentBIC),
                new XElement(ns + "Dbtr", new XElement(ns + "Nm", Debtor.Name)),
                SepaPaymentInitiation.Account(ns, "DbtrAcct", DebtorAccountIBAN),
                SepaPaymentInitiation.Remittance(ns, RemittanceInformation));
        }
    }
}
