/*
 * Holds one FinTS contact as stored data and turns its user parameter data into bank contacts. The
 * contact is read from XML text or passed in as an object, and ToData writes it back as XML.
 * GetSupportedAccounts returns an empty list until the contact is synchronised and has user
 * parameter data. It falls back to an IBAN in the contact name when the single listed account has
 * no details, and otherwise maps each card-free, investment-free account through Process and the
 * bank contact assistant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Connectors.Lib;
using LanvaVan.MelnoFen.Lib;
using Subsembly.FinTS;

namespace LanvaVan.Payment.Lib
{
    public sealed class BankingContactFinTsData : BankingContactData
    {
        private readonly FinContact _finContact;

        public BankingContactFinTsData(BankingContactFinTs contact, string data) : base(contact)
        {
            _finContact = new FinContact();
            _finContact.LoadXml(data);
        }

        public BankingContactFinTsData(BankingContactFinTs contact, FinContact finContact) : base(contact)
        {
            _finContact = finContact;
        }

        public FinContact FinContact
        {
            get { return _finContact; }
        }

        public string Name
        {
            get { return _finContact.ContactName; }
        }

        public List<BankContactFinTs> GetSupportedAccounts()
        {
            if (!_finContact.IsSynchronised || _finContact.UPD == null)
            {
                return new List<BankContactFinTs>();
            }
            var finAccountInfosSupported = _finContact.UPD.AcctInfos.Cast<FinAcctInfo>().ToArray();
            var assistent = new AssistantBankContact();
            // Single() is reached only after IsSingle holds, and this fallback covers only an
            // entry whose Acct is null.
            if (finAccountInfosSupported.IsSingle() && finAccountInfosSupported.Single().Acct == null)
            {
                string iban = GetIbanFromContactName();
                // A German IBAN has 22 characters: country code, two check digits, an 8-digit bank
                // code starting at index 4, and a 10-digit account number starting at index 12.
                if (iban.StartsWith("DE") && iban.Length == 22)
                {
                    string blz = iban.Substring(4, 8);
                    string number = iban.Substring(12, 10);
                    var tuple2 = new ViewModelBankContact(0, new BankContact()
                    {
                        Iban = iban,
                        BankCodeNumber = blz,
                        Number = number,
                        Name = finAccountInfosSupported.Single().AcctHolderName
                    });
                    assistent.Complete(tuple2);
                    // No account type is known here, so the contact gets NOT_SPECIFIED and a fixed
                    // EUR currency.
                    return new List<BankContactFinTs>() { new BankContactFinTs(tuple2.Create(), FinAcctTypeClass.NOT_SPECIFIED, "EUR") };
                }
                return new List<BankContactFinTs>();
            }
            // Sorting by account number, then type class, then currency makes the result order
            // independent of the order in which the accounts are listed.
            var tuples = _finContact.
                UPD.AcctInfos.
                Cast<FinAcctInfo>().
                Where(i => i.Acct != null && IsSupported(i)).
                OrderBy(i => i.AcctNo).
                ThenBy(i => i.AcctTypeClass).
                ThenBy(i => i.AcctCcy).
                Select(Process).
                ToList();

            // Every view model is completed before Create is called on it in the next step.
            tuples.ForEach(tuple => assistent.Complete(tuple.Item1));

            return tuples.Select(tuple => new BankContactFinTs(tuple.Item1.Create(), tuple.Item2, tuple.Item3)).ToList();
        }

        private string GetIbanFromContactName()
        {
            // For "Giro IBAN DE12..." the token after the standalone word IBAN is returned. If
            // "IBAN " only ends a longer word such as "XIBAN ", no token equals "IBAN" and
            // string.Empty results. An IBAN written in groups returns only its first group, which
            // then fails the length check above.
            if (Name.Contains("IBAN "))
            {
                var longName = Name.Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                var components = longName.SkipWhile(p => p != "IBAN").ToArray();
                if (components.Length >= 2)
                {
                    return components[1];       
                }
            }
            return string.Empty;
        }

        private Tuple<ViewModelBankContact, FinAcctTypeClass, string> Process(FinAcctInfo finAccountInfo)
        {
            ViewModelBankContact tuple2 = new ViewModelBankContact(0, new BankContact()
            {
                Bank = _finContact.BPD.BankName,
                Owner = finAccountInfo.AcctHolderName,
                Number = finAccountInfo.AcctNo,
                Name = finAccountInfo.AcctName,
                BankCodeNumber = finAccountInfo.BankCode,
                Bic = finAccountInfo.BIC,
                Iban = finAccountInfo.IBAN
            });
            return new Tuple<ViewModelBankContact, FinAcctTypeClass, string>(tuple2, finAccountInfo.AcctTypeClass, finAccountInfo.AcctCcy);
        }

        private static bool IsSupported(FinAcctInfo finAccountInfo)
        {
            // Card and investment accounts are left out of the supported accounts.
            return finAccountInfo.AcctTypeClass != FinAcctTypeClass.CARD &&
                   finAccountInfo.AcctTypeClass != FinAcctTypeClass.INVESTMENT;
        }

        public override string ToData()
        {
            return _finContact.SaveXml();
        }
    }
}
