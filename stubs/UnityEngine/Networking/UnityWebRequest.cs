// Stand-in for UnityEngine.Networking.UnityWebRequest, WWWForm and WWW: real HTTP through
// HttpClient. A request sent in one frame is finished at the start of the next frame, when its
// reply has arrived (the frame waits for it), so callers see Unity's order of events:
// isNetworkError / isHttpError, responseCode, error, downloadHandler.text; Abort ends a request at
// once with "Request aborted".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here times out after 30 seconds and then reports a network error. Unity's
        /// timeout defaults to 0, which means no limit.
        /// </summary>
        internal static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        HttpContent content;
        Task<HttpResponseMessage> task;
        Func<bool> pending;
        UnityWebRequestAsyncOperation operation;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST") { content = new FormUrlEncodedContent(formData.fields) };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
            task = client.SendAsync(message, cancel.Token);
            pending = () =>
            {
                if (!isDone)
                {
                    try
                    {
                        task.Wait();
                    }
                    catch (AggregateException)
                    {
                    }
                    Finish();
                }
                return true;
            };
            Engine.pendingOperations.Add(pending);
            return operation;
        }

        void Finish()
        {
            if (task.IsCompletedSuccessfully)
            {
                var response = task.Result;
                responseCode = (long)response.StatusCode;
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
                if (responseCode >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            else
            {
                isNetworkError = true;
                var inner = task.Exception?.GetBaseException();
                error = inner is HttpRequestException h && h.InnerException is System.Net.Sockets.SocketException s
                    && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                    ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            isDone = true;
            operation.Finish();
        }

        public void Abort()
        {
            if (isDone)
                return;
            cancel.Cancel();
            Engine.pendingOperations.Remove(pending);
            isNetworkError = true;
            responseCode = 0;
            error = "Request aborted";
            isDone = true;
            operation?.Finish();
        }

        public void Dispose()
        {
            cancel.Dispose();
        }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    /// <summary>Stand-in for the old WWW download: http(s) through HttpClient, file:// from disk;
    /// yielded on until done.</summary>
    public class WWW : CustomYieldInstruction
    {
        bool done;
        readonly Task<byte[]> task;

        public WWW(string url)
        {
            this.url = url;
            // A missing or unreadable file throws from this constructor here, where Unity's WWW
            // reports the failure in error.
            if (url.StartsWith("file://"))
                task = Task.FromResult(File.ReadAllBytes(url.Substring("file://".Length)));
            else
                task = Networking.UnityWebRequest.client.GetByteArrayAsync(url);
            Engine.pendingOperations.Add(() =>
            {
                try
                {
                    bytes = task.Result;
                }
                catch (AggregateException e)
                {
                    error = e.GetBaseException().Message;
                    bytes = new byte[0];
                }
                done = true;
                return true;
            });
        }

        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes ?? new byte[0]); } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(1, 1) { name = url.Split('/')[url.Split('/').Length - 1] };
                t.LoadImage(bytes);
                return t;
            }
        }

        public override bool keepWaiting { get { return !done; } }
    }
}
