// Stand-in for Subsembly's FinTS orders (not served), written from their callers in part 008: the
// builders for statements (MT940 HKKAZ, camt HKCAZ) and SEPA orders, the orders with their answers,
// and the legacy remittances (kept as values; the stand-in bank does not offer them).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Subsembly.Sepa;
using Subsembly.Swift;

namespace Subsembly.FinTS
{
    /// <summary> Ein Auftrag an die Bank; FinScriptSendOrder sendet ihn und legt die Antwort hinein. </summary>
    public abstract class FinOrder
    {
        internal FinOrder(string segmentType, FinAcct acct)
        {
            SegmentType = segmentType;
            Acct = acct;
        }

        internal string SegmentType { get; }

        internal FinAcct Acct { get; }

        internal virtual XElement CreateRequest()
        {
            return new XElement("Order",
                new XAttribute("segment", SegmentType),
                new XAttribute("iban", Acct?.IBAN ?? string.Empty),
                new XAttribute("bankCode", Acct?.BankCode ?? string.Empty),
                new XAttribute("acctNo", Acct?.AcctNo ?? string.Empty));
        }

        internal virtual void ReadAnswer(XElement answer)
        {
        }
    }

    /// <summary> Umsätze eines Zeitraums als MT940 (HKKAZ). </summary>
    public class FinAcctMvmtsSpecifiedPeriod : FinOrder
    {
        private readonly SwiftDate _from;
        private readonly SwiftDate _to;

        internal FinAcctMvmtsSpecifiedPeriod(FinAcct acct, SwiftDate from, SwiftDate to) : base("HKKAZ", acct)
        {
            _from = from;
            _to = to;
        }

        /// <summary> Die gebuchten Umsätze als MT940-Text, null vor einer Antwort. </summary>
        public string BookedTransBuffer { get; private set; }

        public SwiftStatement[] GetBooked() => BookedTransBuffer == null ? null : SwiftStatement.ParseMT940(BookedTransBuffer);

        internal override XElement CreateRequest() => Period(base.CreateRequest(), _from, _to);

        internal override void ReadAnswer(XElement answer) => BookedTransBuffer = answer.Element("MT940")?.Value;

        internal static XElement Period(XElement request, SwiftDate from, SwiftDate to)
        {
            request.Add(new XAttribute("from", from.ToDateTime().ToString("yyyy-MM-dd")), new XAttribute("to", to.ToDateTime().ToString("yyyy-MM-dd")));
            return request;
        }
    }

    /// <summary> Kontoauszüge eines Zeitraums als camt.053 (HKCAZ). </summary>
    public class FinCamtStatement : FinOrder
    {
        private readonly SwiftDate _from;
        private readonly SwiftDate _to;
        private readonly List<SepaDocument> _camts = new List<SepaDocument>();

        internal FinCamtStatement(FinAcct acct, SwiftDate from, SwiftDate to) : base("HKCAZ", acct)
        {
            _from = from;
            _to = to;
        }

        public IEnumerable<SepaDocument> BookedCamts => _camts;

        internal override XElement CreateRequest() => FinAcctMvmtsSpecifiedPeriod.Period(base.CreateRequest(), _from, _to);

        internal override void ReadAnswer(XElement answer)
        {
            foreach (var camt in answer.Elements("Camt").SelectMany(c => c.Elements()))
            {
                var document = SepaDocument.Read(camt);
                document.HbciSegmentType = SegmentType;
                _camts.Add(document);
            }
        }
    }

    /// <summary> Ein SEPA-Auftrag (Überweisung HKCCS, Lastschrift HKDSE) mit seinem pain-Dokument. </summary>
    internal class FinSepaOrder : FinOrder
    {
        private readonly SepaDocument _document;

        internal FinSepaOrder(string segmentType, FinAcct acct, SepaDocument document) : base(segmentType, acct)
        {
            _document = document;
        }

        internal override XElement CreateRequest()
        {
            var request = base.CreateRequest();
            request.Add(_document.ToXml().Root);
            return request;
        }
    }

    public class FinAcctMvmtsSpecifiedPeriodBuilder
    {
        private readonly FinContact _contact;

        public FinAcctMvmtsSpecifiedPeriodBuilder(FinContact contact)
        {
            _contact = contact;
        }

        public string OrderSegmentType => "HKKAZ";

        public bool IsSupported => _contact.BPD?.Segments.Contains(OrderSegmentType) ?? false;

        /// <summary> Wie viele Tage zurück die Bank Umsätze liefert. </summary>
        public int AcctMvmtDataCutoff => _contact.BPD?.Cutoff ?? 0;

        public FinOrder Build(FinAcct acct, bool allAccounts, SwiftDate from, SwiftDate to, int maxEntries, string attachPoint) => new FinAcctMvmtsSpecifiedPeriod(acct, from, to);
    }

    public class FinCamtStatementBuilder
    {
        private readonly FinContact _contact;

        public FinCamtStatementBuilder(FinContact contact)
        {
            _contact = contact;
        }

        public string OrderSegmentType => "HKCAZ";

        public bool IsSupported => _contact.BPD?.Segments.Contains(OrderSegmentType) ?? false;

        public int AcctMvmtDataCutoff => _contact.BPD?.Cutoff ?? 0;

        public FinOrder Build(FinAcct acct, SwiftDate from, SwiftDate to) => new FinCamtStatement(acct, from, to);
    }

    /// <summary> Baut SEPA-Aufträge eines Geschäftsvorfalls, z. B. "HKDSE" für Lastschriften. </summary>
    public class FinSepaOrderBuilder
    {
        private readonly FinContact _contact;
        private readonly string _segmentType;

        public FinSepaOrderBuilder(FinContact contact, string segmentType)
        {
            _contact = contact;
            _segmentType = segmentType;
        }

        public bool IsSupported => _contact.BPD?.Segments.Contains(_segmentType) ?? false;

        /// <summary> Die Parameter der Bank für den Geschäftsvorfall, null, wenn sie ihn nicht anbietet. </summary>
        public object BankParamSegment => IsSupported ? _segmentType : null;

        public ICollection<string> SupportedPainFormats => _contact.BPD?.PainFormats ?? new string[0];

        public FinOrder Build(FinAcct acct, SepaDocument document) => new FinSepaOrder(_segmentType, acct, document);
    }

    /// <summary> Die SEPA-Einzelüberweisung (HKCCS). </summary>
    public class FinSepaSingRemittBuilder : FinSepaOrderBuilder
    {
        public FinSepaSingRemittBuilder(FinContact contact) : base(contact, "HKCCS")
        {
        }
    }

    public enum FinIntRemittCostBearer
    {
        ChargeAllSharedSepartly
    }

    /// <summary> Eine Auslandsüberweisung (Werte für HKAOM). </summary>
    public class FinIntRemitt
    {
        public FinAcct OrderingCustAcct { get; set; }
        public FinAcct PayeeAcct { get; set; }
        public SwiftAmt Amount { get; set; }
        public SwiftTextLines OrderingCustName { get; set; }
        public SwiftTextLines PayeeName { get; set; }
        public SwiftTextLines PaymtPurpose { get; } = new SwiftTextLines(string.Empty);
        public FinIntRemittCostBearer CostBearer { get; set; }
    }

    public class FinInternationalRemittBuilder
    {
        public FinOrder Build(FinIntRemitt remitt) => new FinIntRemittOrder(remitt);

        private class FinIntRemittOrder : FinOrder
        {
            internal FinIntRemittOrder(FinIntRemitt remitt) : base("HKAOM", remitt.OrderingCustAcct)
            {
            }
        }
    }

    /// <summary> Eine Inlandsüberweisung mit Textschlüssel und Verwendungszweckzeilen. </summary>
    public class FinRemitt
    {
        public FinAcct OrderingCustAcct { get; set; }
        public FinAcct PayeePayerAcct { get; set; }
        public string PayeePayerName { get; set; }
        public SwiftAmt Amount { get; set; }
        public string TextKey { get; set; }
        public string[] PaymtPurpose { get; set; }
        public SwiftDate ScheduledDate { get; set; }
    }
}
