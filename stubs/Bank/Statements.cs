// Stand-in bank (stubs/Bank): the booked movements of a period as an MT940 statement (with the German
// structured :86: field) or as a camt.053.001.02 statement.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Bank.Stub
{
    public static class Statements
    {
        private static readonly XNamespace _Camt = "urn:iso:std:iso:20022:tech:xsd:camt.053.001.02";

        /// <summary> Die Bewegungen mit Buchungstag im Zeitraum und der Saldo davor. </summary>
        private static List<BankAccountMovement> Period(BankAccount account, DateTime from, DateTime to, out decimal opening)
        {
            opening = account.OpeningBalance + account.Movements.Where(m => m.EntryDate < from).Sum(m => m.Amount);
            return account.Movements.Where(m => m.EntryDate >= from && m.EntryDate <= to).OrderBy(m => m.EntryDate).ToList();
        }

        public static string Mt940(BankAccount account, DateTime from, DateTime to)
        {
            var movements = Period(account, from, to, out var balance);
            var text = new StringBuilder();
            text.Append(":20:STARTUMS\r\n");
            text.Append($":25:{account.BankCode}/{account.Number}\r\n");
            // The statement and sequence number in the :28C: field is always 00001/001 in this
            // stub, whereas a bank numbers its successive statements in sequence.
            text.Append(":28C:00001/001\r\n");
            text.Append($":60F:{Balance(balance, from, account.Currency)}\r\n");
            foreach (var movement in movements)
            {
                text.Append($":61:{movement.ValueDate:yyMMdd}{movement.EntryDate:MMdd}{(movement.Amount < 0 ? "D" : "C")}{Amount(movement.Amount)}N{(movement.Mandate.Length > 0 ? "DDT" : "TRF")}{(movement.EndToEndId.Length > 0 ? movement.EndToEndId.Substring(0, Math.Min(16, movement.EndToEndId.Length)) : "NONREF")}\r\n");
                text.Append(Wrap(":86:" + Details(movement)));
                balance += movement.Amount;
            }
            text.Append($":62F:{Balance(balance, to, account.Currency)}\r\n");
            text.Append("-\r\n");
            return text.ToString();
        }

        private static string Balance(decimal balance, DateTime date, string currency) => $"{(balance < 0 ? "D" : "C")}{date:yyMMdd}{currency}{Amount(balance)}";

        private static string Amount(decimal amount) => Math.Abs(amount).ToString("0.00", CultureInfo.InvariantCulture).Replace('.', ',');

        /// <summary>
        /// "GVC?00Buchungstext?10Primanota?20.." mit den SEPA-Angaben EREF+, MREF+, CRED+ und SVWZ+ je
        /// ab einem eigenen Unterfeld zu 27 Zeichen (?20-?29, ?60-?63), dann ?30 BIC, ?31 IBAN, ?32/?33 Name.
        /// </summary>
        private static string Details(BankAccountMovement movement)
        {
            var code = movement.Mandate.Length > 0 ? (movement.Amount < 0 ? "105" : "171") : (movement.Amount < 0 ? "177" : "166");
            var purpose = new[] { "EREF+" + movement.EndToEndId, "MREF+" + movement.Mandate, "CRED+" + movement.Creditor, "SVWZ+" + movement.Purpose }
                .Where(t => t.Length > 5)
                .SelectMany(t => Chunks(t, 27))
                .Take(14)
                .Select((chunk, index) => $"?{(index < 10 ? 20 + index : 50 + index)}{chunk}");
            var name = Chunks(movement.Name, 27).Take(2).Select((chunk, index) => $"?{32 + index}{chunk}");
            return $"{code}?00{movement.EntryText}?10{movement.PrimaNota}{string.Concat(purpose)}?30{movement.Bic}?31{movement.Iban}{string.Concat(name)}";
        }

        private static IEnumerable<string> Chunks(string text, int size)
        {
            for (var i = 0; i < text.Length; i += size)
            {
                yield return text.Substring(i, Math.Min(size, text.Length - i));
            }
        }

        /// <summary> Zeilen zu höchstens 65 Zeichen. </summary>
        private static string Wrap(string field) => string.Concat(Chunks(field, 65).Select(line => line + "\r\n"));

        public static XElement Camt053(BankAccount account, DateTime from, DateTime to)
        {
            var movements = Period(account, from, to, out var opening);
            var closing = opening + movements.Sum(m => m.Amount);
            var id = "LANVAVAN-BANK-" + DateTime.Now.ToString("yyyyMMddHHmmss");
            return new XElement(_Camt + "Document",
                new XElement(_Camt + "BkToCstmrStmt",
                    new XElement(_Camt + "GrpHdr", new XElement(_Camt + "MsgId", id), new XElement(_Camt + "CreDtTm", DateTime.Now.ToString("s"))),
                    new XElement(_Camt + "Stmt",
                        new XElement(_Camt + "Id", id),
                        new XElement(_Camt + "CreDtTm", DateTime.Now.ToString("s")),
                        new XElement(_Camt + "FrToDt", new XElement(_Camt + "FrDtTm", from.ToString("s")), new XElement(_Camt + "ToDtTm", to.ToString("s"))),
                        new XElement(_Camt + "Acct",
                            new XElement(_Camt + "Id", new XElement(_Camt + "IBAN", account.Iban)),
                            new XElement(_Camt + "Ccy", account.Currency),
                            new XElement(_Camt + "Ownr", new XElement(_Camt + "Nm", account.Owner)),
                            Agent("Svcr", account.Bic)),
                        CamtBalance("PRCD", opening, from, account.Currency),
                        CamtBalance("CLBD", closing, to, account.Currency),
                        movements.Select(m => CamtEntry(m, account)))));
        }

        private static XElement CamtBalance(string type, decimal amount, DateTime date, string currency)
        {
            return new XElement(_Camt + "Bal",
                new XElement(_Camt + "Tp", new XElement(_Camt + "CdOrPrtry", new XElement(_Camt + "Cd", type))),
                CamtAmount(amount, currency),
                new XElement(_Camt + "CdtDbtInd", amount < 0 ? "DBIT" : "CRDT"),
                new XElement(_Camt + "Dt", new XElement(_Camt + "Dt", date.ToString("yyyy-MM-dd"))));
        }

        private static XElement CamtAmount(decimal amount, string currency) =>
            new XElement(_Camt + "Amt", new XAttribute("Ccy", currency), Math.Abs(amount).ToString("0.00", CultureInfo.InvariantCulture));

        private static XElement Agent(string name, string bic) => new XElement(_Camt + name, new XElement(_Camt + "FinInstnId", new XElement(_Camt + "BIC", bic)));

        /// <summary> Bei einer Belastung ist die Gegenseite der Zahlungsempfänger (Cdtr), bei einer Gutschrift der Zahler (Dbtr). </summary>
        private static XElement CamtEntry(BankAccountMovement movement, BankAccount account)
        {
            var debit = movement.Amount < 0;
            var own = new { Name = account.Owner, account.Iban, account.Bic, Creditor = string.Empty };
            var other = new { movement.Name, movement.Iban, movement.Bic, movement.Creditor };
            var debtor = debit ? own : other;
            var creditor = debit ? other : own;
            return new XElement(_Camt + "Ntry",
                CamtAmount(movement.Amount, account.Currency),
                new XElement(_Camt + "CdtDbtInd", debit ? "DBIT" : "CRDT"),
                new XElement(_Camt + "Sts", "BOOK"),
                new XElement(_Camt + "BookgDt", new XElement(_Camt + "Dt", movement.EntryDate.ToString("yyyy-MM-dd"))),
                new XElement(_Camt + "ValDt", new XElement(_Camt + "Dt", movement.ValueDate.ToString("yyyy-MM-dd"))),
                new XElement(_Camt + "NtryDtls", new XElement(_Camt + "TxDtls",
                    new XElement(_Camt + "Refs", new XElement(_Camt + "EndToEndId", movement.EndToEndId.Length > 0 ? movement.EndToEndId : "NOTPROVIDED"),
                        movement.Mandate.Length > 0 ? new XElement(_Camt + "MndtId", movement.Mandate) : null),
                    new XElement(_Camt + "RltdPties",
                        new XElement(_Camt + "Dbtr", new XElement(_Camt + "Nm", debtor.Name)),
                        new XElement(_Camt + "DbtrAcct", new XElement(_Camt + "Id", new XElement(_Camt + "IBAN", debtor.Iban))),
                        new XElement(_Camt + "Cdtr", new XElement(_Camt + "Nm", creditor.Name),
                            creditor.Creditor.Length > 0 ? new XElement(_Camt + "Id", new XElement(_Camt + "PrvtId", new XElement(_Camt + "Othr", new XElement(_Camt + "Id", creditor.Creditor)))) : null),
                        new XElement(_Camt + "CdtrAcct", new XElement(_Camt + "Id", new XElement(_Camt + "IBAN", creditor.Iban)))),
                    new XElement(_Camt + "RltdAgts", Agent("DbtrAgt", debtor.Bic), Agent("CdtrAgt", creditor.Bic)),
                    new XElement(_Camt + "RmtInf", Chunks(movement.Purpose, 140).Select(line => new XElement(_Camt + "Ustrd", line))))),
                new XElement(_Camt + "AddtlNtryInf", movement.EntryText));
        }
    }
}
