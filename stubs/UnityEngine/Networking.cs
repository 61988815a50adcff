// Stand-in for UnityEngine.Networking (Unity web requests): real HTTP through HttpClient, done
// synchronously inside SendWebRequest; asset bundles from plain files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress { get; private set; }
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>
        /// Unlike Unity, this blocks until the whole response or failure is in, so the request is
        /// already done when it returns. A second call does nothing more.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (!isDone)
            {
                try { Send(); }
                catch (Exception e) { Fail(e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host"); }
                isDone = true;
            }
            return new UnityWebRequestAsyncOperation();
        }
        void Fail(string message) { isNetworkError = true; error = message; responseCode = 0; }

        void Send()
        {
            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            // Relative paths and file: URIs are read straight from disk and reported as 200.
            if (!uri.IsAbsoluteUri || uri.IsFile)
            {
                string path = uri.IsAbsoluteUri ? uri.LocalPath : url;
                if (!File.Exists(path)) { Fail("Cannot connect to destination host: " + path); return; }
                downloadHandler?.Receive(File.ReadAllBytes(path), path);
                responseCode = 200;
                downloadProgress = 1;
                return;
            }
            using var req = new HttpRequestMessage(new HttpMethod(method), uri);
            if (uploadHandler != null) req.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
            foreach (var h in headers)
                if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                {
                    req.Content.Headers.Remove(h.Key);
                    req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            // A timeout of 0 means 10 seconds here, where in Unity it means no timeout.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 10));
            using var resp = client.SendAsync(req, cts.Token).GetAwaiter().GetResult();
            byte[] body = resp.Content.ReadAsByteArrayAsync(cts.Token).GetAwaiter().GetResult();
            responseCode = (long)resp.StatusCode;
            downloadHandler?.Receive(body, url);
            downloadProgress = 1;
            if (responseCode >= 400) { isHttpError = true; error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}"; }
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, 0), null);
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public void Dispose() { }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes, string source) => data = bytes;
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public AssetBundle assetBundle { get; private set; }
        /// <summary>
        /// The bytes are kept, but the bundle is a blank one named after the file; its content and
        /// the crc are ignored.
        /// </summary>
        internal override void Receive(byte[] bytes, string source)
        {
            base.Receive(bytes, source);
            assetBundle = new AssetBundle { _name = Path.GetFileName(new Uri(source, UriKind.RelativeOrAbsolute) is { IsAbsoluteUri: true, IsFile: true } u ? u.LocalPath : source) };
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }
}
