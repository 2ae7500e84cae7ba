// Stand-in for Unity: WWW (a local path or file:// URL is read at once; http(s) GET, or POST of a WWWForm, runs on HttpClient in the background) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// The fixed 30-second timeout makes a slower reply end with an error message; Unity's WWW
        /// sets no timeout.
        /// </summary>
        static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;
        Texture2D m_texture;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) request.Content = form.content;
                Task.Run(() => send(request));
            }
            else readLocal(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url);
        }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                    if (!request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            Task.Run(() => send(request));
        }

        void readLocal(string path)
        {
            try { m_bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                m_error = "Couldn't open file " + path;
            }
            m_done = true;
        }

        async Task send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage r = await s_http.SendAsync(request))
                {
                    m_bytes = await r.Content.ReadAsByteArrayAsync();
                    responseHeaders = r.Headers.Concat(r.Content.Headers).ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(", ", h.Value));
                    if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { m_error = e.InnerException?.Message ?? e.Message; }
            m_done = true;
        }

        public string url { get; }
        public bool isDone { get { return m_done; } }
        public override bool keepWaiting { get { return !m_done; } }
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        // The downloaded image; one that does not decode gives Unity's 8x8 error texture.
        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    m_texture = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(url) };
                    m_texture.LoadImage(bytes);
                }
                return m_texture;
            }
        }
        /// <summary>
        /// Empty in this stub: a running request keeps going and still fills bytes, whereas Unity's
        /// Dispose aborts the download and releases it.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string, string>> m_files = new List<Tuple<string, byte[], string, string>>();
        HttpContent m_content;

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); m_content = null; }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
            m_content = null;
        }

        // url-encoded without files, multipart/form-data with them (as Unity sends it).
        internal HttpContent content
        {
            get
            {
                if (m_content != null) return m_content;
                if (m_files.Count == 0) return m_content = new FormUrlEncodedContent(m_fields);
                var mp = new MultipartFormDataContent();
                foreach (var f in m_fields) mp.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
                foreach (var f in m_files)
                {
                    var part = new ByteArrayContent(f.Item2);
                    part.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(f.Item4);
                    mp.Add(part, f.Item1, Path.GetFileName(f.Item3));
                }
                return m_content = mp;
            }
        }
    }
}
