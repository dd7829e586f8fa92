// Stand-in for the engine's web requests (UnityEngine.Networking) and UnityEngine.WWWForm: real HTTP through
// System.Net.Http.HttpClient, run in the background; a coroutine yielding the returned AsyncOperation waits
// until isDone. The timeout (seconds, 0 = none) is honoured. Requests to the vendor servers src names are
// answered in-process by the refusing stand-ins in VendorServers.cs and never leave the process.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields, sent url-encoded (application/x-www-form-urlencoded).</summary>
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) =>
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        /// <summary>Polled by the coroutine runner on the main thread; raises completed there once the request ends.</summary>
        public override bool isDone
        {
            get
            {
                if (!webRequest.isDone) return false;
                if (!base.isDone) Complete();
                return true;
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private WWWForm form;
        private CancellationTokenSource cancel;
        private volatile bool done;
        private bool disposed;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => done;

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, "POST") { form = formData, downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            if (VendorServers.TryAnswer(url, out long code, out string body)) Finish(code, null, body, null);
            else _ = SendAsync();
            return operation;
        }

        private async Task SendAsync()
        {
            cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                using var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage response = await Client.SendAsync(request, cancel.Token).ConfigureAwait(false);
                string body = await response.Content.ReadAsStringAsync(cancel.Token).ConfigureAwait(false);
                Finish((long)response.StatusCode, response.ReasonPhrase, body, null);
            }
            catch (OperationCanceledException)
            {
                Finish(0, null, null, disposed ? "Request aborted" : "Request timeout");
            }
            catch (Exception e)
            {
                Finish(0, null, null, "Cannot connect to destination host (" + e.Message + ")");
            }
        }

        private void Finish(long code, string reason, string body, string connectionError)
        {
            responseCode = code;
            if (connectionError != null)
            {
                result = Result.ConnectionError;
                error = connectionError;
            }
            else if (code >= 400)
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + code + " " + reason;
            }
            else result = Result.Success;
            if (body != null && downloadHandler != null) downloadHandler.text = body;
            done = true;
        }

        public void Dispose()
        {
            disposed = true;
            cancel?.Cancel();
        }
    }
}
