// Stand-in for Subsembly's SEPA account statements (not served), written from their callers in part
// 008: camt.053 statements and camt.052 reports read from XML, with signed amounts and never-null
// parties and accounts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Subsembly.Sepa
{
    /// <summary> Ein Betrag mit Vorzeichen: Soll (DBIT) negativ, Haben (CRDT) positiv. </summary>
    public class SepaAmount
    {
        public decimal Value { get; internal set; }
        public string Currency { get; internal set; }
        public SepaCreditDebitIndicator CreditDebitIndicator { get; internal set; }
    }

    /// <summary> Ein Konto; AcctNo ist ohne eigene Kontonummer die IBAN, BankCode die BIC des Instituts. </summary>
    public class SepaAccount
    {
        public SepaIBAN IBAN { get; internal set; } = new SepaIBAN(string.Empty);
        public string AcctNo { get; internal set; }
        public string BankCode { get; internal set; }
    }

    public class SepaBalance
    {
        public SepaBalanceType Type { get; internal set; }
        public SepaAmount Amount { get; internal set; }
    }

    public class SepaTransactionDetails
    {
        public SepaParty Debtor { get; } = new SepaParty();
        public SepaAccount DebtorAccount { get; internal set; } = new SepaAccount();
        public SepaParty Creditor { get; } = new SepaParty();
        public SepaAccount CreditorAccount { get; internal set; } = new SepaAccount();
        public string EndToEndId { get; internal set; }
        public string MandateIdentification { get; internal set; }
        public string[] RemittanceInformationLines { get; internal set; }
    }

    public class SepaStatementEntry
    {
        public SepaAmount Amount { get; internal set; }
        public DateTime BookingDate { get; internal set; }
        public DateTime ValueDate { get; internal set; }
        public string AdditionalEntryInformation { get; internal set; }
        public IList<SepaTransactionDetails> TransactionDetails { get; } = new List<SepaTransactionDetails>();
    }

    public class SepaStatement
    {
        public SepaAccount Account { get; internal set; }
        public IEnumerable<SepaBalance> Balances { get; internal set; }
        public IEnumerable<SepaStatementEntry> Entries { get; internal set; }
    }

    public class SepaBankToCustomerAccountReport : SepaMessage
    {
        public IEnumerable<SepaStatement> Statements { get; private set; }

        /// <summary> Der erste Auszug. </summary>
        public SepaStatement Statement => Statements.FirstOrDefault();

        internal static SepaBankToCustomerAccountReport Read(XElement document)
        {
            var message = document.Elements().Single();
            var name = message.Name.LocalName == "BkToCstmrAcctRpt" ? "Rpt" : "Stmt";
            return new SepaBankToCustomerAccountReport { Statements = Children(message, name).Select(ReadStatement).ToList() };
        }

        private static SepaStatement ReadStatement(XElement statement)
        {
            return new SepaStatement
            {
                Account = ReadAccount(Child(statement, "Acct"), Child(statement, "Acct", "Svcr")),
                Balances = Children(statement, "Bal").Select(b => new SepaBalance
                {
                    Type = Text(b, "Tp", "CdOrPrtry", "Cd") == "CLBD" ? SepaBalanceType.ClosingBooked : Text(b, "Tp", "CdOrPrtry", "Cd") == "CLAV" ? SepaBalanceType.ClosingAvailable : SepaBalanceType.Other,
                    Amount = ReadAmount(b)
                }).ToList(),
                Entries = Children(statement, "Ntry").Select(ReadEntry).ToList()
            };
        }

        private static SepaStatementEntry ReadEntry(XElement entry)
        {
            var result = new SepaStatementEntry
            {
                Amount = ReadAmount(entry),
                BookingDate = ReadDate(Child(entry, "BookgDt")),
                ValueDate = ReadDate(Child(entry, "ValDt")),
                AdditionalEntryInformation = Text(entry, "AddtlNtryInf")
            };
            foreach (var details in Children(Child(entry, "NtryDtls"), "TxDtls"))
            {
                var parties = Child(details, "RltdPties");
                var agents = Child(details, "RltdAgts");
                var transaction = new SepaTransactionDetails
                {
                    DebtorAccount = ReadAccount(Child(parties, "DbtrAcct"), Child(agents, "DbtrAgt")),
                    CreditorAccount = ReadAccount(Child(parties, "CdtrAcct"), Child(agents, "CdtrAgt")),
                    EndToEndId = Text(details, "Refs", "EndToEndId"),
                    MandateIdentification = Text(details, "Refs", "MndtId"),
                    RemittanceInformationLines = Children(Child(details, "RmtInf"), "Ustrd").Select(u => u.Value).ToArray()
                };
                transaction.Debtor.Name = Descendant(Child(parties, "Dbtr"), "Nm");
                transaction.Creditor.Name = Descendant(Child(parties, "Cdtr"), "Nm");
                transaction.Creditor.CreditorSchemeIdentification = Descendant(Child(parties, "Cdtr"), "Othr", "Id");
                result.TransactionDetails.Add(transaction);
            }
            // Ein Umsatz ohne Einzelheiten bekommt leere, damit Parteien und Konten nie fehlen.
            if (result.TransactionDetails.Count == 0)
            {
                result.TransactionDetails.Add(new SepaTransactionDetails());
            }
            return result;
        }

        private static SepaAccount ReadAccount(XElement account, XElement agent)
        {
            var iban = Text(account, "Id", "IBAN");
            return new SepaAccount
            {
                IBAN = new SepaIBAN(iban),
                AcctNo = Text(account, "Id", "Othr", "Id") ?? iban,
                BankCode = Descendant(agent, "BIC") ?? Descendant(agent, "BICFI")
            };
        }

        private static SepaAmount ReadAmount(XElement parent)
        {
            var amount = Child(parent, "Amt");
            var debit = Text(parent, "CdtDbtInd") == "DBIT";
            var value = decimal.Parse(amount.Value, CultureInfo.InvariantCulture);
            return new SepaAmount
            {
                Value = debit ? -value : value,
                Currency = (string)amount.Attribute("Ccy"),
                CreditDebitIndicator = debit ? SepaCreditDebitIndicator.Debit : SepaCreditDebitIndicator.Credit
            };
        }

        /// <summary> Ein Datum aus "Dt" oder "DtTm". </summary>
        private static DateTime ReadDate(XElement date)
        {
            var text = Text(date, "Dt") ?? Text(date, "DtTm");
            return text == null ? DateTime.MinValue : DateTime.Parse(text, CultureInfo.InvariantCulture).Date;
        }

        private static IEnumerable<XElement> Children(XElement parent, string name) => parent?.Elements().Where(e => e.Name.LocalName == name) ?? Enumerable.Empty<XElement>();

        private static XElement Child(XElement parent, params string[] path) => path.Aggregate(parent, (e, name) => Children(e, name).FirstOrDefault());

        private static string Text(XElement parent, params string[] path) => Child(parent, path)?.Value;

        /// <summary> Der erste Pfad unterhalb von parent, gleich in welcher Tiefe er beginnt. </summary>
        private static string Descendant(XElement parent, params string[] path)
        {
            return parent?.Descendants().Where(e => e.Name.LocalName == path[0]).Select(e => Text(e, path.Skip(1).ToArray())).FirstOrDefault(v => v != null);
        }
    }
}
