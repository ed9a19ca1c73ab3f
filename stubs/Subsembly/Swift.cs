// Stand-in for Subsembly's SWIFT types (not served), written from their callers in part 008:
// date, amount and text values, and the MT940 statement with its lines, read by ParseMT940.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Subsembly.Swift
{
    public class SwiftDate
    {
        private readonly DateTime _date;

        public SwiftDate(DateTime date)
        {
            _date = date.Date;
        }

        public DateTime ToDateTime() => _date;
    }

    public class SwiftAmt
    {
        public SwiftAmt(decimal value, string currency)
        {
            Value = value;
            Currency = currency;
        }

        internal decimal Value { get; }

        internal string Currency { get; }
    }

    public class SwiftTextLines
    {
        private string[] _lines;

        public SwiftTextLines(string text)
        {
            _lines = new[] { text };
        }

        public void SetLines(string[] lines)
        {
            _lines = lines;
        }

        public override string ToString() => string.Join("\n", _lines);
    }

    /// <summary> Ein Saldo (:60F:, :62F:) mit Vorzeichen: Haben (C) positiv, Soll (D) negativ. </summary>
    public class SwiftBalance
    {
        internal SwiftBalance(decimal value)
        {
            DecValue = value;
        }

        public decimal DecValue { get; }
    }

    /// <summary> Ein Umsatz (:61:) mit seinen Angaben aus :86:. </summary>
    public class SwiftStatementLine
    {
        public SwiftDate EntryDate { get; internal set; }
        public SwiftDate ValueDate { get; internal set; }
        public decimal DecValue { get; internal set; }
        public string Currency { get; internal set; }
        public string EntryText { get; internal set; }
        public string PrimaNotaNo { get; internal set; }
        public string PayeePayerBankCode { get; internal set; }
        public string PayeePayerAcctNo { get; internal set; }
        public string PayeePayerName { get; internal set; }
        public string EndToEndId { get; internal set; }
        public string MandateId { get; internal set; }
        public string CreditorId { get; internal set; }
        public string[] PaymtPurpose { get; internal set; } = new string[0];
    }

    /// <summary> Ein MT940-Auszug von :20: bis zum abschließenden "-". </summary>
    public class SwiftStatement
    {
        private readonly List<SwiftStatementLine> _lines = new List<SwiftStatementLine>();

        public string AccountNumber { get; private set; } = string.Empty;
        public string AccountIBAN { get; private set; } = string.Empty;
        public SwiftBalance ClosingBalance { get; private set; }
        public IEnumerable<SwiftStatementLine> StatementLines => _lines;

        /// <summary>
        /// Liest die Auszüge einer MT940-Datei; ein Kopf "{1:...}{4:" vor :20: und das "-}" am Ende
        /// werden übergangen. Folgezeilen gehören zum Feld davor, bei :86: ohne Trennzeichen.
        /// </summary>
        public static SwiftStatement[] ParseMT940(string text)
        {
            var statements = new List<SwiftStatement>();
            var fields = new List<KeyValuePair<string, string>>();
            foreach (var raw in text.Replace("\r", string.Empty).Split('\n'))
            {
                var line = raw;
                if (line.StartsWith("{"))
                {
                    var start = line.IndexOf(":20:", StringComparison.Ordinal);
                    if (start < 0)
                    {
                        continue;
                    }
                    line = line.Substring(start);
                }
                if (line == "-" || line.StartsWith("-}"))
                {
                    Close(statements, fields);
                }
                else if (line.Length > 2 && line[0] == ':' && line.IndexOf(':', 1) > 1)
                {
                    var end = line.IndexOf(':', 1);
                    if (line.Substring(1, end - 1) == "20")
                    {
                        Close(statements, fields);
                    }
                    fields.Add(new KeyValuePair<string, string>(line.Substring(1, end - 1), line.Substring(end + 1)));
                }
                else if (fields.Count > 0 && line.Length > 0)
                {
                    var last = fields[fields.Count - 1];
                    fields[fields.Count - 1] = new KeyValuePair<string, string>(last.Key, last.Value + (last.Key == "86" ? string.Empty : "\n") + line);
                }
            }
            Close(statements, fields);
            return statements.ToArray();
        }

        private static void Close(List<SwiftStatement> statements, List<KeyValuePair<string, string>> fields)
        {
            if (fields.Count == 0)
            {
                return;
            }
            var statement = new SwiftStatement();
            var currency = "EUR";
            SwiftStatementLine line = null;
            foreach (var field in fields)
            {
                switch (field.Key)
                {
                    case "25":
                        var slash = field.Value.IndexOf('/');
                        if (slash >= 0)
                        {
                            statement.AccountNumber = field.Value.Substring(slash + 1).Trim();
                        }
                        else
                        {
                            statement.AccountIBAN = field.Value.Trim();
                        }
                        break;
                    case "60F":
                    case "60M":
                        currency = field.Value.Substring(7, 3);
                        break;
                    case "62F":
                    case "62M":
                        statement.ClosingBalance = new SwiftBalance(ParseBalance(field.Value));
                        break;
                    case "61":
                        line = ParseLine(field.Value, currency);
                        statement._lines.Add(line);
                        break;
                    case "86":
                        if (line != null)
                        {
                            ParseDetails(line, field.Value);
                        }
                        break;
                }
            }
            statements.Add(statement);
            fields.Clear();
        }

        /// <summary> "C260131EUR1234,56": Haben/Soll, Datum, Währung, Betrag. </summary>
        private static decimal ParseBalance(string value)
        {
            var amount = ParseAmount(value.Substring(10));
            return value[0] == 'D' ? -amount : amount;
        }

        private static decimal ParseAmount(string value) => decimal.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);

        /// <summary>
        /// "2601150115DR120,00NDDTNONREF//...": Valuta JJMMTT, Buchungstag MMTT (optional),
        /// C/D/RC/RD, Betrag, Buchungsschlüssel und Referenzen; Storno-Soll (RD) ist eine Gutschrift.
        /// </summary>
        private static SwiftStatementLine ParseLine(string value, string currency)
        {
            var valueDate = DateTime.ParseExact(value.Substring(0, 6), "yyMMdd", CultureInfo.InvariantCulture);
            var position = 6;
            var entryDate = valueDate;
            if (char.IsDigit(value[position]))
            {
                entryDate = new DateTime(valueDate.Year, int.Parse(value.Substring(6, 2)), int.Parse(value.Substring(8, 2)));
                // Ein Buchungstag im Dezember zur Valuta im Januar (und umgekehrt) liegt im Nachbarjahr.
                if (entryDate.Month == 12 && valueDate.Month == 1)
                {
                    entryDate = entryDate.AddYears(-1);
                }
                else if (entryDate.Month == 1 && valueDate.Month == 12)
                {
                    entryDate = entryDate.AddYears(1);
                }
                position = 10;
            }
            var reversal = value[position] == 'R';
            var debit = value[reversal ? position + 1 : position] == 'D';
            position += reversal ? 2 : 1;
            if (char.IsLetter(value[position]))
            {
                position++;
            }
            var end = position;
            while (end < value.Length && (char.IsDigit(value[end]) || value[end] == ','))
            {
                end++;
            }
            var amount = ParseAmount(value.Substring(position, end - position));
            return new SwiftStatementLine
            {
                ValueDate = new SwiftDate(valueDate),
                EntryDate = new SwiftDate(entryDate),
                DecValue = debit != reversal ? -amount : amount,
                Currency = currency
            };
        }

        /// <summary>
        /// Strukturiertes :86: "GVC?00Buchungstext?10Primanota?20..?29,?60..?63 Verwendungszweck
        /// ?30BLZ?31Konto?32?33Name"; die SEPA-Angaben EREF+, MREF+ und CRED+ beginnen je ein
        /// Unterfeld des Verwendungszwecks. Ein unstrukturiertes :86: ist ganz Verwendungszweck.
        /// </summary>
        private static void ParseDetails(SwiftStatementLine line, string value)
        {
            if (value.Length < 4 || value[3] != '?')
            {
                line.PaymtPurpose = new[] { value };
                return;
            }
            var purpose = new List<string>();
            foreach (var subfield in value.Substring(4).Split('?').Where(s => s.Length >= 2))
            {
                var key = subfield.Substring(0, 2);
                var content = subfield.Substring(2);
                switch (key)
                {
                    case "00": line.EntryText = content; break;
                    case "10": line.PrimaNotaNo = content; break;
                    case "30": line.PayeePayerBankCode = content; break;
                    case "31": line.PayeePayerAcctNo = content; break;
                    case "32": line.PayeePayerName = content; break;
                    case "33": line.PayeePayerName += content; break;
                    default:
                        if (key[0] == '2' || (key[0] == '6' && key[1] <= '3'))
                        {
                            purpose.Add(content);
                        }
                        break;
                }
            }
            line.PaymtPurpose = purpose.ToArray();
            line.EndToEndId = GetSepaTag(purpose, "EREF+");
            line.MandateId = GetSepaTag(purpose, "MREF+");
            line.CreditorId = GetSepaTag(purpose, "CRED+");
        }

        private static string GetSepaTag(List<string> purpose, string tag)
        {
            var start = purpose.FindIndex(p => p.StartsWith(tag));
            if (start < 0)
            {
                return null;
            }
            var parts = purpose.Skip(start + 1).TakeWhile(p => !(p.Length > 4 && p[4] == '+' && p.Take(4).All(char.IsUpper)));
            return purpose[start].Substring(tag.Length) + string.Concat(parts);
        }
    }
}
