// Stand-in for Subsembly's FinTS dialog (not served), written from its callers in part 008: it sends
// one order to the stand-in bank (stubs/Bank) over HTTP on the loopback address, at the port in the
// environment variable LANVAVAN_BANK_PORT (8940 if unset), and keeps a trace of the dialog. It is
// not FinTS: the order and the answer are small XML documents.
using System;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Subsembly.FinTS
{
    public class FinScriptSendOrder
    {
        internal const string PORT_VARIABLE = "LANVAVAN_BANK_PORT";
        internal const int DEFAULT_PORT = 8940;

        private FinScriptSendOrder(string trace)
        {
            Trace = trace;
        }

        /// <summary> Das Protokoll des Dialogs, eine Zeile je Schritt. </summary>
        public string Trace { get; }

        /// <summary>
        /// Sendet den Auftrag und legt die Antwort der Bank in ihn; ein Fehler der Bank oder der
        /// Verbindung steht nur im Protokoll, der Auftrag bleibt dann ohne Antwort.
        /// </summary>
        public static FinScriptSendOrder Execute(object owner, FinContact contact, FinOrder order)
        {
            var address = new UriBuilder("http", IPAddress.Loopback.ToString(), int.TryParse(Environment.GetEnvironmentVariable(PORT_VARIABLE), out var port) ? port : DEFAULT_PORT, "fints").Uri;
            var request = order.CreateRequest();
            request.Add(new XAttribute("userId", contact.UserId ?? string.Empty), new XAttribute("product", FinDialog.ProductRegisterNo ?? string.Empty));
            var trace = new StringBuilder();
            trace.AppendLine($"Dialog mit Bank {contact.BankCode} ({contact.ContactName}) über {address.Authority}");
            trace.AppendLine($"{order.SegmentType} gesendet für Konto {order.Acct?.IBAN}");
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8, Proxy = null })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/xml; charset=utf-8";
                    var answer = XElement.Parse(client.UploadString(address, request.ToString(SaveOptions.DisableFormatting)));
                    var code = (string)answer.Attribute("code");
                    trace.AppendLine($"HIRMS {code} {(string)answer.Attribute("text")}");
                    if (code.StartsWith("00"))
                    {
                        order.ReadAnswer(answer);
                    }
                }
            }
            catch (WebException exception)
            {
                trace.AppendLine("9800 Dialog abgebrochen: " + exception.Message);
            }
            return new FinScriptSendOrder(trace.ToString());
        }
    }
}
