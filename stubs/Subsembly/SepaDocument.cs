// Stand-in for Subsembly's SEPA document (not served), written from its callers in part 008: the
// message kinds, a document that writes its pain message as XML (Save) and reads camt.052/053 (Load).
using System;
using System.IO;
using System.Xml.Linq;

namespace Subsembly.Sepa
{
    public enum SepaTriState
    {
        False,
        True
    }

    public enum SepaCreditDebitIndicator
    {
        Credit,
        Debit
    }

    /// <summary> Die Saldenarten eines Auszugs: CLBD, CLAV und alle übrigen (OPBD, PRCD, ...). </summary>
    public enum SepaBalanceType
    {
        ClosingBooked,
        ClosingAvailable,
        Other
    }

    /// <summary> Überweisung (pain.001) und Lastschrift (pain.008) in Version 02 oder 03. </summary>
    public enum SepaWellKnownMessageInfos
    {
        pain001xxx02,
        pain001xxx03,
        pain008xxx02,
        pain008xxx03
    }

    /// <summary> Die Art einer Nachricht, z. B. "pain.001.001.03". </summary>
    public class SepaMessageInfo
    {
        private SepaMessageInfo(string id)
        {
            Id = id;
        }

        internal string Id { get; }

        internal XNamespace Namespace => "urn:iso:std:iso:20022:tech:xsd:" + Id;

        public static SepaMessageInfo Create(SepaWellKnownMessageInfos info)
        {
            var name = info.ToString();
            return new SepaMessageInfo($"pain.{name.Substring(4, 3)}.001.{name.Substring(10)}");
        }

        internal static SepaMessageInfo FromNamespace(XNamespace ns) => new SepaMessageInfo(ns.NamespaceName.Substring(ns.NamespaceName.LastIndexOf(':') + 1));

        public SepaMessage NewMessage()
        {
            if (Id.StartsWith("pain.001"))
            {
                return new SepaCreditTransferPaymentInitiation();
            }
            if (Id.StartsWith("pain.008"))
            {
                return new SepaDirectDebitPaymentInitiation();
            }
            throw new NotSupportedException(Id);
        }
    }

    public abstract class SepaMessage
    {
    }

    public class SepaParty
    {
        public string Name { get; set; }

        public string CreditorSchemeIdentification { get; set; }
    }

    public class SepaDocument
    {
        private readonly SepaMessageInfo _info;

        public SepaDocument(SepaMessageInfo info, SepaMessage message)
        {
            _info = info;
            Message = message;
        }

        public SepaMessage Message { get; }

        /// <summary> Der FinTS-Geschäftsvorfall, mit dem das Dokument kam (z. B. "HKCAZ"), sonst null. </summary>
        public string HbciSegmentType { get; internal set; }

        /// <summary> Die EBICS-Auftragsart, mit der das Dokument kam (z. B. "C53"), sonst null. </summary>
        public string EbicsOrderType { get; internal set; }

        /// <summary> Schreibt die pain-Nachricht als XML (UTF-8). </summary>
        public void Save(Stream stream)
        {
            ToXml().Save(stream);
        }

        /// <summary> Liest einen Kontoauszug camt.053 (BkToCstmrStmt) oder Umsätze camt.052 (BkToCstmrAcctRpt). </summary>
        public static SepaDocument Load(Stream stream)
        {
            return Read(XDocument.Load(stream).Root);
        }

        internal XDocument ToXml()
        {
            var ns = _info.Namespace;
            return new XDocument(new XDeclaration("1.0", "UTF-8", null), new XElement(ns + "Document", ((SepaPaymentInitiation)Message).Write(ns)));
        }

        internal static SepaDocument Read(XElement root)
        {
            return new SepaDocument(SepaMessageInfo.FromNamespace(root.Name.Namespace), SepaBankToCustomerAccountReport.Read(root));
        }
    }
}
