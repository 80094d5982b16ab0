// Stand-in for the research data server: answers the game's two calls and stores each session as a file.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DataServer
{
    /// <summary>
    /// Listens on http://127.0.0.1:PORT/ (also named localhost) and answers
    /// GET /api/status (200 "ok": the server is reachable) and
    /// POST /api/sessions/ABILITY (the session JSON; stored as FOLDER/ABILITY/GUID.json, where GUID
    /// is the session's "guid" field, then 200). Anything else gets 404, a body that is not a JSON
    /// object or an ability that is not a plain name 400.
    /// </summary>
    public class ResearchDataServer
    {
        private static readonly Regex PlainName = new Regex("^[A-Za-z0-9_-]+$");
        private readonly HttpListener listener = new HttpListener();
        private Task loop;

        public ResearchDataServer(int port, string folder)
        {
            Folder = Path.GetFullPath(folder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public string Folder { get; }

        public void Start()
        {
            Directory.CreateDirectory(Folder);
            listener.Start();
            loop = Task.Run(Serve);
        }

        public void Stop()
        {
            listener.Close();
            try { loop?.Wait(); } catch (AggregateException) { }
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
                try { Answer(context); }
                catch (Exception e) { Console.Error.WriteLine("DataServer: " + e.Message); context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string[] route = request.Url.AbsolutePath.Trim('/').Split('/');
            if (request.HttpMethod == "GET" && route.Length == 2 && route[0] == "api" && route[1] == "status")
            {
                Reply(context.Response, 200, "ok");
            }
            else if (request.HttpMethod == "POST" && route.Length == 3 && route[0] == "api" && route[1] == "sessions")
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string guid = SessionGuid(body);
                if (guid == null || !PlainName.IsMatch(route[2]))
                {
                    Reply(context.Response, 400, "expected a session JSON object for an ability name");
                    return;
                }
                string directory = Directory.CreateDirectory(Path.Combine(Folder, route[2])).FullName;
                File.WriteAllText(Path.Combine(directory, guid + ".json"), body);
                Console.WriteLine("DataServer: stored " + route[2] + "/" + guid + ".json");
                Reply(context.Response, 200, "stored");
            }
            else
            {
                Reply(context.Response, 404, "not found");
            }
        }

        /// <summary>
        /// The session's "guid" field when it is a plain name, a new one when it is missing, null
        /// when the body is not a JSON object.
        /// </summary>
        private static string SessionGuid(string body)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(body);
                if (document.RootElement.ValueKind != JsonValueKind.Object) return null;
                if (document.RootElement.TryGetProperty("guid", out JsonElement guid) && guid.ValueKind == JsonValueKind.String
                    && PlainName.IsMatch(guid.GetString()))
                {
                    return guid.GetString();
                }
                return Guid.NewGuid().ToString();
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void Reply(HttpListenerResponse response, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "text/plain; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
