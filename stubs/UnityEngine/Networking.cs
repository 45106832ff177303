// Stand-in for the Unity engine: WWW and UnityWebRequest with their download handlers, over one shared HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>One GET started at once; the player loop waits for it (EngineHost.Track) and shows it done from the next frame on, whenever the reply came.</summary>
    internal sealed class HttpFetch
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        readonly int frame = Time.frameCount;
        internal byte[] bytes = new byte[0];
        internal string error;
        internal long code;

        internal HttpFetch(string url, string savePath = null)
        {
            task = Run(url, savePath);
            EngineHost.Track(task);
        }

        async Task Run(string url, string savePath)
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
                code = (long)response.StatusCode;
                bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (code >= 400) error = code + " " + response.ReasonPhrase;
                else if (savePath != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                    File.WriteAllBytes(savePath, bytes);
                }
            }
            catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
        }

        internal bool done => task.IsCompleted && Time.frameCount > frame;

        internal static string Text(byte[] data)
        {
            if (data == null) return string.Empty;
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpFetch fetch;
        readonly byte[] cached;
        AssetBundle bundle;

        public WWW(string url) { fetch = new HttpFetch(url); }
        WWW(byte[] cached) { this.cached = cached; }
        WWW(HttpFetch fetch) { this.fetch = fetch; }

        /// <summary>The bundle file is kept under persistentDataPath, keyed by url and version.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string path = Caching.PathFor(url, version);
            return File.Exists(path) ? new WWW(File.ReadAllBytes(path)) : new WWW(new HttpFetch(url, path));
        }

        public bool isDone => cached != null || fetch.done;
        public override bool keepWaiting => !isDone;
        public byte[] bytes => cached ?? (fetch.done ? fetch.bytes : new byte[0]);
        public string text => HttpFetch.Text(bytes);
        public string error => cached != null || !fetch.done ? null : fetch.error;

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);

        public AssetBundle assetBundle => bundle ??= AssetBundle.LoadFromMemory(bytes);

        public void Dispose() { bundle = null; }
    }

    public static class Caching
    {
        internal static string PathFor(string url, int version) =>
            Path.Combine(Application.persistentDataPath, "UnityCache", Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 24) + "_" + version);

        public static bool IsVersionCached(string url, int version) => File.Exists(PathFor(url, version));
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        HttpFetch fetch;
        public string url;
        public DownloadHandler downloadHandler;

        public UnityWebRequest(string url) { this.url = url; }

        public AsyncOperation Send()
        {
            fetch = new HttpFetch(url);
            if (downloadHandler != null) downloadHandler.fetch = fetch;
            var op = new AsyncOperation();
            op.doneCheck = () => fetch.done;
            return op;
        }

        public bool isDone => fetch != null && fetch.done;
        public string error => isDone ? fetch.error : null;
        public bool isNetworkError => isDone && fetch.error != null && fetch.code < 400;
        public bool isHttpError => isDone && fetch.error != null && fetch.code >= 400;

        /// <summary>
        /// This does nothing here, so a fetch already started keeps running and stays tracked.
        /// Unity's Dispose aborts a running request and disposes its handlers.
        /// </summary>
        public void Dispose() { }
    }

    public abstract class DownloadHandler
    {
        internal HttpFetch fetch;
        public byte[] data => fetch != null && fetch.done ? fetch.bytes : null;
        public string text => HttpFetch.Text(data);
    }


    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;
        /// <summary>The downloaded image, or null when the bytes are not an image.</summary>
        public Texture2D texture
        {
            get
            {
                if (decoded != null || data == null) return decoded;
                var t = new Texture2D(2, 2);
                if (t.LoadImage(data)) decoded = t;
                return decoded;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }
}
