// Stand-in for the external document server (not available): answers on 127.0.0.1 the URLs that
// part 004's UriBuilder writes (login, search and its pages, a document's indexes and its PDF, setting
// index values, importing a lookup, logout) from its data folder: server.json (product, client, users),
// indexes.json (captions and value lists of the index fields), documents.json (the documents with
// their index values) and documents/<id>.pdf. It keeps the sessions in memory and writes the index
// values and lookups that it is sent back into the folder (documents.json, lookups/<lookupid>.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DmsServer
{
    public sealed class Server : IDisposable
    {
        /// <summary> A search answers with its first hits; the others are paged with /searchresult/. </summary>
        private const int FirstPage = 2;

        private const string Comment = "// Stand-in for the external document server (not available): ";

        private readonly string _folder;
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _server;
        private readonly JObject _indexes;
        private readonly JArray _documents;

        /// <summary> The open sessions with the hits of their last search. </summary>
        private readonly Dictionary<string, List<JObject>> _sessions = new Dictionary<string, List<JObject>>();

        public Server(int port, string folder)
        {
            _folder = folder;
            _server = (JObject)Load("server.json");
            _indexes = (JObject)Load("indexes.json");
            _documents = (JArray)Load("documents.json");
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        /// <summary>
        /// The query is no list of key=value pairs but JSON (with "=" of its own) followed by the
        /// session id: the raw query is decoded as a whole and split at its last "sessionid=".
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            var raw = context.Request.RawUrl;
            var split = raw.IndexOf('?');
            var segments = (split < 0 ? raw : raw.Substring(0, split)).Trim('/').Split('/');
            var query = split < 0 ? string.Empty : Uri.UnescapeDataString(raw.Substring(split + 1));
            var at = query.LastIndexOf("sessionid=", StringComparison.Ordinal);
            var session = at < 0 ? string.Empty : query.Substring(at + "sessionid=".Length);
            var json = at < 0 ? query : query.Substring(0, Math.Max(0, at - 1));
            object answer;
            try
            {
                lock (_sessions)
                {
                    answer = Route(segments, session, json);
                }
            }
            catch (Exception e)
            {
                answer = Reply(9, e.Message);
            }
            var bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(answer?.ToString() ?? string.Empty);
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = answer is byte[] ? "application/pdf" : "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Route(string[] segments, string session, string json)
        {
            if (segments[0] == "user" && segments.Length > 1 && segments[1] == "login:nometa")
            {
                // The login and password are path segments, decoded only after the split.
                return Login(segments.Length > 2 ? Uri.UnescapeDataString(segments[2]) : string.Empty, segments.Length > 3 ? Uri.UnescapeDataString(segments[3]) : string.Empty);
            }
            if (!_sessions.ContainsKey(session))
            {
                return Reply(2, "Die Sitzung ist unbekannt.");
            }
            var path = string.Join("/", segments);
            switch (path)
            {
                case "user/logout":
                    _sessions.Remove(session);
                    return Reply(0, "OK");
                case "search":
                    return Search(session, JObject.Parse(json));
                case "searchresult":
                    var page = JObject.Parse(json);
                    return Hits(_sessions[session], (int)page["startpos"], (int)page["count"]);
                case "document/set":
                    return Set(Properties(json));
                case "lookup/set":
                    return SetLookup(JObject.Parse(json));
            }
            var document = segments.Length == 3 && segments[0] == "document" ? Find(segments[1]) : null;
            if (document != null && segments[2] == "info:indexes")
            {
                return Info(document);
            }
            var pdf = Path.Combine(_folder, "documents", segments.ElementAtOrDefault(1) + ".pdf");
            return document != null && segments[2] == "file:pdf" && File.Exists(pdf) ? File.ReadAllBytes(pdf) : (object)Reply(4, "Unbekannte Anfrage: " + path);
        }

        private JObject Login(string login, string password)
        {
            var user = _server["users"].FirstOrDefault(u => (string)u["loginid"] == login && (string)u["password"] == password);
            if (user == null)
            {
                return Reply(1, "Anmeldename oder Passwort ist falsch.");
            }
            var session = Guid.NewGuid().ToString("N");
            _sessions.Add(session, new List<JObject>());
            return Reply(0, "OK", new JProperty("user", new JArray(new JObject(
                new JProperty("id", user["id"]), new JProperty("loginid", login), new JProperty("name", user["name"]), new JProperty("sessionid", session)))));
        }

        /// <summary> Finds the documents whose index values (as text, list values by their caption) equal the searched ones. </summary>
        private JObject Search(string session, JObject query)
        {
            if ((string)query["productid"] != (string)_server["productid"] || (string)query["clientname"] != (string)_server["clientname"])
            {
                return Reply(3, "Produkt oder Mandant ist unbekannt.");
            }
            var hits = _documents.Cast<JObject>()
                                 .Where(d => query["indexes"].All(i => (string)i["operator"] == "=" && Text(d, (string)i["id"]) == (string)i["value"]))
                                 .ToList();
            _sessions[session] = hits;
            return Hits(hits, 0, FirstPage);
        }

        private JObject Hits(List<JObject> hits, int start, int count)
        {
            var captions = _indexes.Properties().Where(p => p.Value["caption"] != null).ToList();
            return Reply(0, "OK", new JProperty("searchresult", new JObject(
                new JProperty("maxcountcaption", captions.Count),
                new JProperty("maxcountdocument", hits.Count),
                new JProperty("document", new JArray(hits.Skip(start).Take(count).Select((d, i) => new JObject(
                    new JProperty("id", d["id"]), new JProperty("clientid", 1), new JProperty("productid", 1), new JProperty("doctypeid", d["doctypeid"]),
                    new JProperty("yearid", d["yearid"]), new JProperty("hasnotes", false), new JProperty("haslinks", false), new JProperty("pos", start + i),
                    new JProperty("caption", new JArray(captions.Where(c => Value(d, c.Name) != null).Select(c => new JObject(
                        new JProperty("name", c.Value["caption"]), new JProperty("value", Text(d, c.Name)), new JProperty("type", 0))))))))))));
        }

        private JObject Info(JObject document)
        {
            var pdf = new FileInfo(Path.Combine(_folder, "documents", document["id"] + ".pdf"));
            return Reply(0, "OK", new JProperty("document", new JObject(
                new JProperty("id", document["id"]), new JProperty("clientid", 1), new JProperty("productid", 1), new JProperty("doctypeid", document["doctypeid"]),
                new JProperty("doctypecaption", document["doctypecaption"]), new JProperty("yearid", document["yearid"]), new JProperty("currentversion", 1),
                new JProperty("filesize", pdf.Exists ? pdf.Length : 0), new JProperty("filetype", 1), new JProperty("hasattachments", false),
                new JProperty("haslinks", false), new JProperty("hasnotes", false), new JProperty("hastemplate", false),
                new JProperty("right", new JObject(new JProperty("export", true))), new JProperty("index", document["index"].DeepClone()))));
        }

        /// <summary> Keeps each sent ["index id", value] pair of the repeated key "indexvalues". </summary>
        private JObject Set(List<KeyValuePair<string, JToken>> properties)
        {
            var document = Find((string)properties.First(p => p.Key == "docid").Value);
            if (document == null)
            {
                return Reply(4, "Das Dokument ist unbekannt.");
            }
            foreach (var pair in properties.Where(p => p.Key == "indexvalues").Select(p => p.Value))
            {
                var index = document["index"].FirstOrDefault(i => (string)i["id"] == (string)pair[0]);
                if (index == null)
                {
                    ((JArray)document["index"]).Add(new JObject(new JProperty("id", (int)pair[0]), new JProperty("value", pair[1])));
                }
                else
                {
                    index["value"] = pair[1];
                }
            }
            Save("documents.json", _documents, "the documents of the stand-in with their index values; their PDFs are documents/<id>.pdf.");
            return Reply(0, "OK");
        }

        private JObject SetLookup(JObject lookup)
        {
            Directory.CreateDirectory(Path.Combine(_folder, "lookups"));
            Save(Path.Combine("lookups", lookup["lookupid"] + ".json"), lookup, "a lookup list as it was sent.");
            return Reply(0, "OK");
        }

        private JObject Find(string id)
        {
            return _documents.Cast<JObject>().FirstOrDefault(d => (string)d["id"] == id);
        }

        private static JToken Value(JObject document, string index)
        {
            return document["index"].FirstOrDefault(i => (string)i["id"] == index)?["value"];
        }

        /// <summary> An index value as text: a list value by its caption, rows by their first cells. </summary>
        private string Text(JObject document, string index)
        {
            var value = Value(document, index);
            var list = _indexes[index]?["list"];
            if (value is JArray rows)
            {
                return string.Join(", ", rows.Select(r => (string)r[0]));
            }
            return value?.Type == JTokenType.Integer && list != null ? (string)list[(int)value] : (string)value;
        }

        /// <summary> The properties of a JSON object in their order, repeated keys included. </summary>
        private static List<KeyValuePair<string, JToken>> Properties(string json)
        {
            var properties = new List<KeyValuePair<string, JToken>>();
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                reader.Read();
                while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
                {
                    var name = (string)reader.Value;
                    reader.Read();
                    properties.Add(new KeyValuePair<string, JToken>(name, JToken.Load(reader)));
                }
            }
            return properties;
        }

        private JObject Reply(int code, string message, params JProperty[] content)
        {
            return new JObject(new[] { new JProperty("response", new JObject(
                new JProperty("system", new JObject(new JProperty("version", _server["version"]), new JProperty("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                                                    new JProperty("session", new JObject(new JProperty("timeout", _server["timeout"]))))),
                new JProperty("code", code), new JProperty("message", message))) }.Concat(content));
        }

        private JToken Load(string file)
        {
            return JToken.Parse(File.ReadAllText(Path.Combine(_folder, file)), new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
        }

        private void Save(string file, JToken content, string what)
        {
            File.WriteAllText(Path.Combine(_folder, file), Comment + what + Environment.NewLine + content.ToString(Formatting.Indented));
        }
    }
}
