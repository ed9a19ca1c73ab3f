// Stand-in bank (stubs/Bank): reads the transactions of a pain.001 (credit transfer) or pain.008
// (direct debit) document as movements of the ordering account.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Bank.Stub
{
    public static class Payments
    {
        /// <summary>
        /// Die Posten als Bewegungen: Überweisungen belasten das Konto zum Ausführungstag, Lastschriften
        /// werden ihm zum Fälligkeitstag gutgeschrieben. Null, wenn ein Auftrag ein anderes Konto nennt.
        /// </summary>
        public static List<BankAccountMovement> Read(XElement document, BankAccount account, bool debit)
        {
            var result = new List<BankAccountMovement>();
            foreach (var information in Find(document, "PmtInf"))
            {
                if (Text(information, debit ? "CdtrAcct" : "DbtrAcct", "Id", "IBAN") != account.Iban)
                {
                    return null;
                }
                var date = DateTime.Parse(Text(information, debit ? "ReqdColltnDt" : "ReqdExctnDt"), CultureInfo.InvariantCulture);
                foreach (var transaction in Find(information, debit ? "DrctDbtTxInf" : "CdtTrfTxInf"))
                {
                    var party = debit ? "Dbtr" : "Cdtr";
                    var amount = decimal.Parse(transaction.Descendants().First(e => e.Name.LocalName == "InstdAmt").Value, CultureInfo.InvariantCulture);
                    result.Add(new BankAccountMovement
                    {
                        EntryDate = date,
                        ValueDate = date,
                        Amount = debit ? amount : -amount,
                        Name = Text(transaction, party, "Nm") ?? string.Empty,
                        Iban = Text(transaction, party + "Acct", "Id", "IBAN") ?? string.Empty,
                        Bic = Text(transaction, party + "Agt", "FinInstnId", "BIC") ?? string.Empty,
                        EndToEndId = Text(transaction, "PmtId", "EndToEndId") ?? string.Empty,
                        Mandate = Text(transaction, "DrctDbtTx", "MndtRltdInf", "MndtId") ?? string.Empty,
                        Creditor = Find(transaction, "CdtrSchmeId").SelectMany(c => Find(c, "Othr")).Select(o => Text(o, "Id")).FirstOrDefault() ?? string.Empty,
                        EntryText = debit ? "SEPA-LASTSCHRIFT EINZUG" : "SEPA-UEBERWEISUNG",
                        Purpose = string.Concat(Find(transaction, "Ustrd").Select(u => u.Value))
                    });
                }
            }
            return result;
        }

        /// <summary> Die Gegenbuchung auf dem Konto der Gegenseite, wenn es bei dieser Bank geführt wird. </summary>
        public static BankAccountMovement Mirror(BankAccountMovement movement, BankAccount account)
        {
            return new BankAccountMovement
            {
                EntryDate = movement.EntryDate,
                ValueDate = movement.ValueDate,
                Amount = -movement.Amount,
                Name = account.Owner,
                Iban = account.Iban,
                Bic = account.Bic,
                EndToEndId = movement.EndToEndId,
                Mandate = movement.Mandate,
                Creditor = movement.Creditor,
                EntryText = movement.Amount < 0 ? "SEPA-GUTSCHRIFT" : "SEPA-LASTSCHRIFT",
                Purpose = movement.Purpose
            };
        }

        private static IEnumerable<XElement> Find(XElement parent, string name) => parent.Descendants().Where(e => e.Name.LocalName == name);

        private static string Text(XElement parent, params string[] path)
        {
            var element = path.Aggregate(parent, (e, name) => e?.Elements().FirstOrDefault(c => c.Name.LocalName == name));
            return element?.Value;
        }
    }
}
