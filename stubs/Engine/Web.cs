// Stand-in for the Unity engine's web downloads: WWW, UnityWebRequest and its download handlers.
// http(s) URLs are fetched with HttpClient and file:// URLs read from disk; a fetch blocks, so a
// request is finished when it is created (WWW) or sent (UnityWebRequest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class WebFetch
    {
        static readonly HttpClient client = new HttpClient();

        // Returns the body, or null on failure with error set (networkError when nothing was received).
        internal static byte[] Get(string url, int timeoutSeconds, out long responseCode, out string error, out bool networkError)
        {
            responseCode = 0;
            error = null;
            networkError = false;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                // "file:///" + an absolute path gives extra slashes; "/C:/..." is a Windows drive path.
                string path = url.Substring(7);
                while (path.StartsWith("//")) path = path.Substring(1);
                if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
                try
                {
                    return File.ReadAllBytes(path);
                }
                catch (Exception)
                {
                    networkError = true;
                    error = "Cannot open file " + path;
                    return null;
                }
            }
            try
            {
                using (CancellationTokenSource cts = new CancellationTokenSource())
                {
                    if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                    using (HttpResponseMessage response = client.Send(request, HttpCompletionOption.ResponseContentRead, cts.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        if (responseCode >= 400)
                        {
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                            return null;
                        }
                        using (MemoryStream ms = new MemoryStream())
                        {
                            response.Content.ReadAsStream(cts.Token).CopyTo(ms);
                            return ms.ToArray();
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                networkError = true;
                error = "Request timeout";
            }
            catch (Exception)
            {
                networkError = true;
                error = "Cannot connect to destination host";
            }
            responseCode = 0;
            return null;
        }
    }

    public class WWW : IDisposable
    {
        static readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();

        byte[] data;
        AssetBundle bundle;
        bool bundleLoaded;

        public WWW(string url)
        {
            this.url = url;
            long code;
            string err;
            bool networkError;
            data = WebFetch.Get(url, 0, out code, out err, out networkError);
            error = err;
        }

        WWW(string url, byte[] data)
        {
            this.url = url;
            this.data = data;
        }

        // Bundles are kept per URL and version for the rest of the run, as the player's cache does.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            // This cache lives in memory and is lost when the run ends. Unity's cache is kept on
            // disk, so a bundle stays cached after a restart.
            string key = url + "#" + version;
            byte[] cached;
            if (cache.TryGetValue(key, out cached)) return new WWW(url, cached);
            WWW www = new WWW(url);
            if (www.error == null) cache[key] = www.data;
            return www;
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public byte[] bytes { get { return data ?? new byte[0]; } }

        // A new texture on each call, as the engine gives.
        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                if (data != null) tex.LoadImage(data);
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleLoaded && data != null) bundle = AssetBundle.LoadFromMemory(data);
                bundleLoaded = true;
                return bundle;
            }
        }

        public void Dispose()
        {
            data = null;
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        internal UnityWebRequest(string url, DownloadHandler handler)
        {
            this.url = url;
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandler());
        }

        public string url { get; private set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            long code;
            string err;
            bool networkError;
            byte[] data = WebFetch.Get(url, timeout, out code, out err, out networkError);
            responseCode = code;
            error = err;
            isNetworkError = networkError;
            if (downloadHandler != null) downloadHandler.data = data;
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose()
        {
            if (downloadHandler != null) downloadHandler.data = null;
        }
    }

    public class DownloadHandler
    {
        internal DownloadHandler() { }

        public byte[] data { get; internal set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;

        internal DownloadHandlerTexture() { }

        public Texture2D texture
        {
            get
            {
                if (tex == null && data != null)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(data);
                }
                return tex;
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerTexture());
        }
    }
}
