// Stand-in for Unity's WWW and WWWForm: real HTTP requests on a background task, polled by coroutines.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Requests end after 10 seconds with the exception's message as the error, while Unity's
        /// WWW sets no time limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        volatile bool done;
        volatile string err;
        volatile byte[] body = Array.Empty<byte>();
        readonly string method;

        public string url { get; }
        public bool isDone => done;
        public string error => done ? err : null;
        public byte[] bytes => done ? body : Array.Empty<byte>();
        public string text => done ? Encoding.UTF8.GetString(body) : "";
        public override bool keepWaiting => !done;

        public WWW(string url) : this(url, HttpMethod.Get, null, null) { }

        public WWW(string url, WWWForm form)
            : this(url, HttpMethod.Post, form.data, new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" }) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, HttpMethod.Post, postData, headers) { }

        WWW(string url, HttpMethod method, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            this.method = method.Method;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(method, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                            request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            catch (Exception e)
            {
                Finish(Array.Empty<byte>(), e.Message);
                return;
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using var response = await client.SendAsync(request);
                byte[] data = await response.Content.ReadAsByteArrayAsync();
                Finish(data, response.IsSuccessStatusCode ? null : $"{(int)response.StatusCode} {response.ReasonPhrase ?? response.StatusCode.ToString()}");
            }
            catch (Exception e)
            {
                Finish(Array.Empty<byte>(), e.Message);
            }
            finally
            {
                request.Dispose();
            }
        }

        void Finish(byte[] data, string error)
        {
            body = data;
            err = error;
            done = true;
        }

        public override string ToString() => $"WWW {method} {url}";
    }

    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0) fields.Append('&');
            fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data => Encoding.UTF8.GetBytes(fields.ToString());
    }
}
