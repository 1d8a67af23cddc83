// Stands in for UnityEngine.WWW, WWWForm, AssetBundle, Caching and AsyncOperation: downloads over HttpClient, no bundle contents.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Runs each request as a background HttpClient task that sets a done flag when it finishes;
    /// error, bytes and text read as null or empty until then.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(new FormUrlEncodedContent(m_Fields).ReadAsStringAsync().Result); } }
    }

    // Starts the request at once on the thread pool; a coroutine that yields it resumes once it is done.
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task m_Task;
        byte[] m_Bytes;
        string m_Error;
        volatile bool m_Done;
        AssetBundle m_AssetBundle;

        public string url { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? new FormUrlEncodedContent(form.m_Fields) : null, false) { }
        public WWW(string url, byte[] postData) : this(url, postData != null ? new ByteArrayContent(postData) : null, false) { }
        WWW(string url, HttpContent content, bool bundle)
        {
            this.url = url;
            m_Task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = content == null ? await s_Client.GetAsync(url) : await s_Client.PostAsync(url, content);
                    m_Bytes = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) m_Error = ((int)r.StatusCode) + " " + r.ReasonPhrase;
                }
                catch (Exception e)
                {
                    m_Bytes = new byte[0];
                    m_Error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
                }
                m_Done = true;
            });
        }

        /// <summary>
        /// Version and crc are ignored and the file is always downloaded again, unlike Unity, which
        /// uses a cached copy when that version is stored.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, null, true); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, null, true); }

        internal void WaitDone()
        {
            try { m_Task.Wait(TimeSpan.FromSeconds(60)); } catch { }
        }

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int start = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, start, b.Length - start);
            }
        }
        // Bundle contents are Unity's format, which the stand-in cannot read: an empty bundle.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Done || m_Error != null) return null;
                if (m_AssetBundle == null) { m_AssetBundle = new AssetBundle(); m_AssetBundle.name = url; }
                return m_AssetBundle;
            }
        }
        public Texture2D texture { get { Texture2D t = new Texture2D(); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// This does nothing in the stub, so a running request carries on, whereas Unity's Dispose
        /// cancels a download still in progress.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace('+', ' ')); }
    }

    public sealed class AssetBundle : Object
    {
        public bool Contains(string name) { return false; }
        public Object Load(string name) { return null; }
        public Object Load(string name, Type type) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class Caching
    {
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool CleanCache() { return true; }
    }
}
