// Stand-in for the Tortalia machine-translation service: answers the plug-in's four REST calls on 127.0.0.1
// from a JSON data file (API key, groups, engines, engine instances, a glossary per engine) and translates
// word by word from the glossary.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace TortaliaService
{
    public class TortaliaServiceData
    {
        public string apiKey { get; set; }
        // The groups call answers 403.
        public bool groupsForbidden { get; set; }
        // The first this many translation calls answer 503.
        public int failTranslationCalls { get; set; }
        public List<Dictionary<string, object>> groups { get; set; } = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> engines { get; set; } = new List<Dictionary<string, object>>();
        public List<Dictionary<string, object>> instances { get; set; } = new List<Dictionary<string, object>>();
        // Engine id -> source word -> target word.
        public Dictionary<string, Dictionary<string, string>> glossaries { get; set; } = new Dictionary<string, Dictionary<string, string>>();
    }

    public class TortaliaServiceHost : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly TortaliaServiceData data;
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer();
        private readonly string baseUrl;
        private int translationCalls;

        public TortaliaServiceHost(int port, string dataFile)
        {
            data = serializer.Deserialize<TortaliaServiceData>(File.ReadAllText(dataFile));
            baseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(baseUrl + "/");
        }

        public string BaseUrl => baseUrl;

        public int TranslationCalls => translationCalls;

        // Where each request is written, if anywhere.
        public TextWriter RequestLog { get; set; }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception ex) { Reply(context, 500, new { error = ex.Message }); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            RequestLog?.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);

            if (request.Headers["Authorization"] != "Bearer " + data.apiKey)
            {
                Reply(context, 401, new { error = "invalid API key" });
                return;
            }

            var groupIds = (request.QueryString["group_ids"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            Func<Dictionary<string, object>, string, bool> inGroups = (item, key) => groupIds.Count == 0 || groupIds.Contains(Convert.ToInt32(item[key]));

            if (request.HttpMethod == "GET" && path == "/api/v3/groups")
            {
                if (data.groupsForbidden)
                    Reply(context, 403, new { error = "forbidden" });
                else
                    Reply(context, 200, List(data.groups.OrderBy(g => (string)g["name"])));
            }
            else if (request.HttpMethod == "GET" && path == "/api/v3/engines")
            {
                Reply(context, 200, List(data.engines.Where(e => inGroups(e, "group_id")).OrderBy(e => (string)e["name"])));
            }
            else if (request.HttpMethod == "GET" && path == "/api/v3/engine-instances")
            {
                var engineGroups = data.engines.ToDictionary(e => Convert.ToInt32(e["id"]), e => e["group_id"]);
                var instances = data.instances
                    .Where(i => groupIds.Count == 0 || (engineGroups.TryGetValue(Convert.ToInt32(i["engine_id"]), out var g) && groupIds.Contains(Convert.ToInt32(g))))
                    .Select(i => new Dictionary<string, object>(i) { ["dispatcher_url"] = baseUrl });
                Reply(context, 200, List(instances));
            }
            else if (request.HttpMethod == "POST" && path == "/api/v1/translations")
            {
                if (Interlocked.Increment(ref translationCalls) <= data.failTranslationCalls)
                {
                    Reply(context, 503, new { error = "dispatcher unavailable" });
                    return;
                }
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var translationRequest = serializer.Deserialize<Dictionary<string, object>>(body);
                var engineId = Convert.ToString(translationRequest["engine_id"]);
                if (!data.glossaries.TryGetValue(engineId, out var glossary))
                {
                    Reply(context, 404, new { error = "unknown engine " + engineId });
                    return;
                }
                var sentences = ((System.Collections.ArrayList)translationRequest["sentences"]).Cast<string>().Select(s => Translate(s, glossary)).ToList();
                Reply(context, 200, new { sentences });
            }
            else
            {
                Reply(context, 404, new { error = "no such endpoint" });
            }
        }

        /// <summary>
        /// Each word found in the glossary is replaced, keeping a capital first letter; everything else stays.
        /// </summary>
        private static string Translate(string sentence, Dictionary<string, string> glossary)
        {
            return Regex.Replace(sentence, @"\w+", m =>
            {
                if (!glossary.TryGetValue(m.Value.ToLowerInvariant(), out var target))
                    return m.Value;
                return char.IsUpper(m.Value[0]) ? char.ToUpperInvariant(target[0]) + target.Substring(1) : target;
            });
        }

        private static object List(IEnumerable<Dictionary<string, object>> items)
        {
            var list = items.ToList();
            return new { data = list, meta = new { counts = new { total = list.Count, filtered = list.Count } } };
        }

        private void Reply(HttpListenerContext context, int status, object body)
        {
            var bytes = Encoding.UTF8.GetBytes(serializer.Serialize(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
