// Stands in for the game's score and analytics servers: plain HTTP on a loopback address, scores kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Web;

public sealed class ScoreServerHost : IDisposable
{
    sealed class Entry
    {
        public int id, week, score;
        public long seq;
        public string version, difficulty, userid, displayName, badge;
    }

    readonly HttpListener listener = new HttpListener();
    readonly List<Entry> entries = new List<Entry>();
    readonly object gate = new object();
    readonly byte[] keyBytes;
    long seq;

    public string Url { get; }
    public Action<string> Log = Console.WriteLine;
    public List<Dictionary<string, string>> Collected { get; } = new List<Dictionary<string, string>>();

    public ScoreServerHost(int port = 0, string key = null)
    {
        key ??= Environment.GetEnvironmentVariable("GOLF_SCORE_KEY") ?? "YOUR_ENCRYPTION_KEY";
        keyBytes = Encoding.UTF8.GetBytes(Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(key))).Substring(0, 32));
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = "http://127.0.0.1:" + port;
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        new Thread(Loop) { IsBackground = true, Name = "ScoreServer" }.Start();
    }

    public void Dispose()
    {
        if (listener.IsListening) listener.Stop();
        listener.Close();
    }

    void Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        int status;
        string body;
        try { (status, body) = Route(req.HttpMethod, req.Url.AbsolutePath.TrimEnd('/'), req); }
        catch (Exception e) { (status, body) = (500, Json(new { error = e.Message })); }
        try
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
        Log?.Invoke(req.HttpMethod + " " + req.RawUrl + " " + status);
    }

    (int, string) Route(string method, string path, HttpListenerRequest req)
    {
        var q = HttpUtility.ParseQueryString(req.Url.Query);
        if (method == "POST" && path == "/scores") return PostScore(ReadBody(req));
        if (method == "POST" && path == "/collect") return Collect(ReadBody(req));
        if (method == "GET" && path == "/scores")
        {
            int offset = Math.Max(0, Int(q["offset"], 0)), limit = Math.Max(0, Int(q["limit"], int.MaxValue));
            lock (gate) return (200, Json(Board(q["version"], Int(q["week"], 0), q["difficulty"]).Skip(offset).Take(limit).ToList()));
        }
        if (method == "GET" && path.StartsWith("/score/"))
        {
            string userid = Uri.UnescapeDataString(path.Substring(7));
            lock (gate)
            {
                var row = Board(q["version"], Int(q["week"], 0), q["difficulty"]).FirstOrDefault(r => r.userid == userid);
                return row == null ? (404, Json(new { error = "not found" })) : (200, Json(row));
            }
        }
        if (method == "GET" && path == "/leaders")
        {
            var leaders = new Dictionary<string, List<Row>>();
            lock (gate)
                foreach (var d in new[] { "1", "2", "3" })
                    leaders[d] = Board(q["version"], Int(q["week"], 0), d).Where(r => r.rank == "1").ToList();
            return (200, Json(leaders));
        }
        return (404, Json(new { error = "not found" }));
    }

    (int, string) PostScore(string body)
    {
        Entry posted;
        try
        {
            var request = JsonDocument.Parse(body).RootElement;
            byte[] iv = Encoding.UTF8.GetBytes(request.GetProperty("iv").GetString());
            byte[] cipher = Convert.FromBase64String(request.GetProperty("cipherText").GetString());
            using var aes = Aes.Create();
            aes.Key = keyBytes;
            var plain = JsonDocument.Parse(aes.DecryptCbc(cipher, iv, PaddingMode.PKCS7)).RootElement;
            posted = new Entry
            {
                version = Str(plain, "version"), week = int.Parse(Str(plain, "week")), difficulty = Str(plain, "difficulty"),
                userid = Str(plain, "userid"), displayName = Str(plain, "displayName") ?? "", badge = Str(plain, "badge") ?? "0",
                score = int.Parse(Str(plain, "score"))
            };
            if (string.IsNullOrEmpty(posted.userid) || posted.version == null || posted.difficulty == null) throw new FormatException("missing fields");
        }
        catch (Exception)
        {
            return (400, Json(new { error = "bad score body" }));
        }
        lock (gate)
        {
            var entry = entries.FirstOrDefault(x => x.userid == posted.userid && x.version == posted.version && x.week == posted.week && x.difficulty == posted.difficulty);
            if (entry == null)
            {
                entry = posted;
                entry.id = entries.Count + 1;
                entry.seq = ++seq;
                entries.Add(entry);
            }
            else if (posted.score < entry.score)
            {
                entry.score = posted.score;
                entry.seq = ++seq;
            }
            entry.displayName = posted.displayName;
            entry.badge = posted.badge;
            return (200, Json(Board(entry.version, entry.week, entry.difficulty).First(r => r.id == entry.id)));
        }
    }

    (int, string) Collect(string body)
    {
        NameValueCollection form = HttpUtility.ParseQueryString(body);
        var fields = form.AllKeys.Where(k => k != null).ToDictionary(k => k, k => form[k]);
        lock (gate) Collected.Add(fields);
        Log?.Invoke("collect " + string.Join(" ", fields.Select(f => f.Key + "=" + f.Value)));
        return (200, Json(new { ok = true }));
    }

    sealed class Row
    {
        public int id { get; set; }
        public string displayName { get; set; }
        public string userid { get; set; }
        public int score { get; set; }
        public int week { get; set; }
        public string difficulty { get; set; }
        public string rank { get; set; }
        public string badge { get; set; }
    }

    List<Row> Board(string version, int week, string difficulty)
    {
        var board = entries.Where(e => e.version == version && e.week == week && e.difficulty == difficulty).OrderBy(e => e.score).ThenBy(e => e.seq).ToList();
        return board.Select(e => new Row
        {
            id = e.id, displayName = e.displayName, userid = e.userid, score = e.score, week = e.week, difficulty = e.difficulty,
            rank = (1 + board.Count(o => o.score < e.score)).ToString(), badge = e.badge
        }).ToList();
    }

    static string ReadBody(HttpListenerRequest req)
    {
        using var reader = new StreamReader(req.InputStream, Encoding.UTF8);
        return reader.ReadToEnd();
    }

    static string Str(JsonElement obj, string name)
    {
        if (!obj.TryGetProperty(name, out var v) || v.ValueKind == JsonValueKind.Null) return null;
        return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
    }

    static int Int(string s, int fallback) => int.TryParse(s, out int v) ? v : fallback;

    static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static string Json(object value) => JsonSerializer.Serialize(value, jsonOptions);
}
