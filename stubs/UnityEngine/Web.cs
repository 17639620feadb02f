// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient on a background task (POST when there is a body) to loopback
// hosts only, file:// read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value)> m_fields = new List<(string, string)>();
        public void AddField(string fieldName, string value) => m_fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(f.value))));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { AutomaticDecompression = System.Net.DecompressionMethods.None }) { Timeout = TimeSpan.FromSeconds(60) };
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;
        Dictionary<string, string> m_headers = new Dictionary<string, string>();
        public string url { get; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var hdrs = headers == null ? null : new Dictionary<string, string>(headers);
            Task.Run(() => Fetch(url, postData, hdrs));
        }

        async Task Fetch(string address, byte[] body, Dictionary<string, string> headers)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !address.Contains("://"))
                {
                    string path = address.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(address.Substring(7)) : address;
                    if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
                    else m_error = "Couldn't open file " + path;
                    return;
                }
                // Only this machine is asked: any other host fails the way an unreachable one does.
                if (!new Uri(address).IsLoopback) { m_error = "Cannot resolve destination host"; return; }
                var req = new HttpRequestMessage(body != null ? HttpMethod.Post : HttpMethod.Get, address);
                if (body != null)
                {
                    req.Content = new ByteArrayContent(body);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var kv in headers)
                        if (kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) { req.Content.Headers.Remove(kv.Key); req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value); } }
                        else req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                using (HttpResponseMessage res = await s_http.SendAsync(req))
                {
                    var h = new Dictionary<string, string> { ["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase };
                    foreach (var kv in res.Headers.Concat(res.Content.Headers)) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                    m_bytes = await res.Content.ReadAsByteArrayAsync();
                    m_headers = h;
                    if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e) { m_error = e is TaskCanceledException ? "Request timeout" : e.Message; }
            finally { m_done = true; }
        }

        public override bool keepWaiting => !m_done;
        public bool isDone => m_done;
        /// <summary>
        /// Only 0 or 1; Unity reports partial download progress.
        /// </summary>
        public float progress => m_done ? 1f : 0f;
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done ? m_bytes : new byte[0];
        public string text { get { string s = Encoding.UTF8.GetString(bytes); return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s; } }
        public Dictionary<string, string> responseHeaders => m_done ? m_headers : new Dictionary<string, string>();
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// An empty bundle named after the URL's file, not built from the downloaded bytes as Unity
        /// does.
        /// </summary>
        public AssetBundle assetBundle => m_done && m_error == null ? new AssetBundle { name = Path.GetFileName(url) } : null;
        /// <summary>
        /// Does nothing, so a request in flight keeps running; Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// The version is ignored and nothing is cached; Unity keeps the download in its cache
        /// under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        // Unity escapes with '+' for spaces and upper-case hex.
        public static string EscapeURL(string s)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s ?? ""))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
