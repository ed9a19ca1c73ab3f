// Stand-in bank (stubs/Bank): a small HTTP server on the loopback address that answers the orders of
// the Subsembly stand-in's FinScriptSendOrder (not real FinTS). An order is an XML element
// <Order segment="" iban="" bankCode="" acctNo="" from="" to="">[pain document]</Order>; the answer is
// <Answer code="" text="">[<MT940>text</MT940> | <Camt>camt.053 document</Camt>]</Answer>.
// HKKAZ and HKCAZ return the booked movements of a period, HKCCS (pain.001) and HKDSE (pain.008) book
// the transfers and debits onto the account (and onto the counterparty's, if it is held here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Bank.Stub
{
    public class StandInBank
    {
        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(BankAccount));
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private readonly object _lock = new object();

        public StandInBank(int port, string folder)
        {
            _folder = folder;
            _listener.Prefixes.Add($"http://{IPAddress.Loopback}:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                string answer;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    answer = Answer(XElement.Parse(reader.ReadToEnd())).ToString(SaveOptions.DisableFormatting);
                }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/xml; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private XElement Answer(XElement order)
        {
            lock (_lock)
            {
                var accounts = Directory.GetFiles(_folder, "*.xml").Select(Load).ToList();
                var account = accounts.FirstOrDefault(a => a.Iban == (string)order.Attribute("iban")) ??
                              accounts.FirstOrDefault(a => a.BankCode == (string)order.Attribute("bankCode") && a.Number.TrimStart('0') == ((string)order.Attribute("acctNo") ?? string.Empty).TrimStart('0'));
                if (account == null)
                {
                    return Result("9010", "Konto nicht gefunden.");
                }
                var segment = (string)order.Attribute("segment");
                switch (segment)
                {
                    case "HKKAZ":
                    case "HKCAZ":
                        var from = DateTime.Parse((string)order.Attribute("from"), CultureInfo.InvariantCulture);
                        var to = DateTime.Parse((string)order.Attribute("to"), CultureInfo.InvariantCulture);
                        var statement = segment == "HKKAZ" ? new XElement("MT940", Statements.Mt940(account, from, to)) : new XElement("Camt", Statements.Camt053(account, from, to));
                        return Result("0020", "Auftrag ausgeführt.", statement);
                    case "HKCCS":
                    case "HKDSE":
                        var movements = Payments.Read(order.Elements().Single(), account, segment == "HKDSE");
                        if (movements == null)
                        {
                            return Result("9210", "Das Konto des Auftrags passt nicht zum Auftraggeberkonto.");
                        }
                        foreach (var movement in movements)
                        {
                            Book(account, movement);
                            var counterparty = accounts.FirstOrDefault(a => a.Iban == movement.Iban);
                            if (counterparty != null)
                            {
                                Book(counterparty, Payments.Mirror(movement, account));
                            }
                        }
                        return Result("0020", $"Auftrag ausgeführt: {movements.Count} Posten gebucht.");
                    default:
                        return Result("9120", "Geschäftsvorfall nicht unterstützt.");
                }
            }
        }

        private static XElement Result(string code, string text, params object[] content) => new XElement("Answer", new XAttribute("code", code), new XAttribute("text", text), content);

        private BankAccount Load(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return (BankAccount)_Serializer.Deserialize(stream);
            }
        }

        private void Book(BankAccount account, BankAccountMovement movement)
        {
            account.Movements.Add(movement);
            using (var stream = File.Create(Path.Combine(_folder, account.Iban + ".xml")))
            {
                _Serializer.Serialize(stream, account);
            }
        }
    }
}
