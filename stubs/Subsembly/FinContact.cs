// Stand-in for Subsembly's FinTS contact (not served), written from its callers in part 008: the
// bank access of a user with the bank's parameters (BPD) and the user's accounts (UPD), kept as XML:
// <FinContact name="" bankCode="" userId="" synchronised="true">
//   <BPD bankName="" cutoff="90" segments="HKKAZ HKCAZ HKCCS HKDSE" painFormats="pain.001.001.03 pain.008.001.02"/>
//   <UPD><Account acctNo="" bankCode="" iban="" bic="" holder="" name="" ccy="EUR" typeClass="GIRO" allowed="HKKAZ HKCCS"/></UPD>
// </FinContact>
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Subsembly.FinTS
{
    /// <summary> Die Kontoarten der UPD; ihre Namen werden gespeichert. </summary>
    public enum FinAcctTypeClass
    {
        NOT_SPECIFIED,
        GIRO,
        SAVINGS,
        CARD,
        INVESTMENT
    }

    public class FinAcct
    {
        public string BankCode { get; set; }
        public string AcctNo { get; set; }
        public string HolderName { get; set; }
        public string BIC { get; set; }
        public string IBAN { get; set; }
    }

    /// <summary> Ein Konto der UPD mit den Geschäftsvorfällen, die für es erlaubt sind. </summary>
    public class FinAcctInfo
    {
        private readonly string[] _allowed;

        internal FinAcctInfo(XElement account)
        {
            AcctNo = (string)account.Attribute("acctNo");
            BankCode = (string)account.Attribute("bankCode");
            IBAN = (string)account.Attribute("iban");
            BIC = (string)account.Attribute("bic");
            AcctHolderName = (string)account.Attribute("holder");
            AcctName = (string)account.Attribute("name");
            AcctCcy = (string)account.Attribute("ccy") ?? "EUR";
            AcctTypeClass = Enum.TryParse((string)account.Attribute("typeClass"), out FinAcctTypeClass type) ? type : FinAcctTypeClass.NOT_SPECIFIED;
            _allowed = ((string)account.Attribute("allowed") ?? string.Empty).Split(' ');
            Acct = string.IsNullOrEmpty(AcctNo) && string.IsNullOrEmpty(IBAN) ? null : new FinAcct { AcctNo = AcctNo, BankCode = BankCode, IBAN = IBAN, BIC = BIC, HolderName = AcctHolderName };
        }

        /// <summary> Das Konto oder null, wenn die Bank keine Kontodaten nennt. </summary>
        public FinAcct Acct { get; }
        public string AcctNo { get; }
        public string BankCode { get; }
        public string IBAN { get; }
        public string BIC { get; }
        public string AcctHolderName { get; }
        public string AcctName { get; }
        public string AcctCcy { get; }
        public FinAcctTypeClass AcctTypeClass { get; }

        public bool IsAllowed(string segmentType) => _allowed.Contains(segmentType);
    }

    /// <summary> Die Userparameterdaten: die Konten des Benutzers. </summary>
    public class FinUPD
    {
        private readonly List<FinAcctInfo> _accounts;

        internal FinUPD(IEnumerable<FinAcctInfo> accounts)
        {
            _accounts = accounts.ToList();
        }

        public IEnumerable AcctInfos => _accounts;

        /// <summary> Das Konto mit der IBAN oder mit Bankleitzahl und Kontonummer (ohne führende Nullen verglichen), sonst null. </summary>
        public FinAcctInfo FindAccount(FinAcct acct)
        {
            return _accounts.FirstOrDefault(a => !string.IsNullOrEmpty(acct.IBAN) && a.IBAN == acct.IBAN) ??
                   _accounts.FirstOrDefault(a => a.BankCode == acct.BankCode && a.AcctNo?.TrimStart('0') == acct.AcctNo?.TrimStart('0'));
        }
    }

    /// <summary> Die Bankparameterdaten: Name, unterstützte Geschäftsvorfälle und pain-Formate, Umsatzzeitraum in Tagen. </summary>
    public class FinBPD
    {
        internal FinBPD(XElement bpd)
        {
            BankName = (string)bpd?.Attribute("bankName");
            Cutoff = (int?)bpd?.Attribute("cutoff") ?? 90;
            Segments = ((string)bpd?.Attribute("segments") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            PainFormats = ((string)bpd?.Attribute("painFormats") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string BankName { get; }

        internal int Cutoff { get; }

        internal string[] Segments { get; }

        internal string[] PainFormats { get; }
    }

    public class FinContact
    {
        private XElement _xml = new XElement("FinContact");

        public string ContactName => (string)_xml.Attribute("name");

        public bool IsSynchronised => (bool?)_xml.Attribute("synchronised") ?? false;

        public FinUPD UPD { get; private set; }

        public FinBPD BPD { get; private set; }

        internal string BankCode => (string)_xml.Attribute("bankCode");

        internal string UserId => (string)_xml.Attribute("userId");

        public void LoadXml(string xml)
        {
            _xml = XElement.Parse(xml);
            BPD = new FinBPD(_xml.Element("BPD"));
            UPD = _xml.Element("UPD") == null ? null : new FinUPD(_xml.Element("UPD").Elements("Account").Select(a => new FinAcctInfo(a)));
        }

        public string SaveXml() => _xml.ToString(SaveOptions.DisableFormatting);
    }

    public interface IFinContactFolder
    {
        void Add(FinContact contact);

        void Update(FinContact contact);

        void Remove(FinContact contact);
    }

    /// <summary> Die Kennung des Programms gegenüber den Banken. </summary>
    public static class FinDialog
    {
        public static string ProductRegisterNo { internal get; set; }

        public static string ProductVersion { internal get; set; }
    }
}
