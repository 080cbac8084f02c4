// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET through HttpClient.
using System;

namespace UnityEngine.Networking
{
    using System.Net.Http;
    using System.Threading;

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        /// <summary>
        /// Always decodes the body as UTF-8 and gives "" when there is no data. Unity's handler
        /// takes the charset from the response's Content-Type header and falls back to UTF-8 only
        /// when none is given.
        /// </summary>
        public string text { get { return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    // A coroutine yielding it waits until the request finished.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    // A real HTTP request through HttpClient, run on a background task; the game polls isDone.
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient();

        public string url;
        public string method;
        public int timeout; // seconds, 0 = none
        public DownloadHandler downloadHandler;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// Nothing in this stub ever sets DataProcessingError. In Unity that result comes when the
        /// download handler fails on the received data.
        /// </summary>
        public Result result { get; private set; }
        volatile bool done;
        public bool isDone { get { return done; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            System.Threading.Tasks.Task.Run(Run);
            return operation;
        }

        async System.Threading.Tasks.Task Run()
        {
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                using (var response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                    if (downloadHandler != null) downloadHandler.data = body;
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400) { result = Result.ProtocolError; error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; }
                    else result = Result.Success;
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = cancel.IsCancellationRequested ? "Request aborted or timed out" : e.Message;
            }
            done = true;
        }

        public void Dispose() { cancel.Cancel(); }
    }
}
