// Stands in for UnityEngine.Networking (UnityWebRequest, upload and download handlers): real HTTP through
// System.Net.Http, run on a background task; isDone turns true when the answer (or the failure) is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        protected byte[] m_Data;

        public byte[] data => m_Data;
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        protected byte[] m_Data;

        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);

        internal void Receive(byte[] bytes) => m_Data = bytes;

        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // A coroutine yielding on it waits until the request is done.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;

        public override bool isDone => request.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        public const string kHttpVerbGET = "GET";

        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        volatile bool m_IsDone;
        bool m_Sent;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone => m_IsDone;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { request = this };
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; a request cannot be sent twice");
            m_Sent = true;
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                Finish(Result.ConnectionError, e.Message, null);
                return operation;
            }
            int timeoutSeconds = timeout;
            Task.Run(() => Send(message, timeoutSeconds));
            return operation;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            string contentType = null;
            foreach (KeyValuePair<string, string> header in m_Headers)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = header.Value;
                else message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                contentType = contentType ?? uploadHandler.contentType ?? "application/octet-stream";
                message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            }
            return message;
        }

        async Task Send(HttpRequestMessage message, int timeoutSeconds)
        {
            using (var cancel = timeoutSeconds > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)) : new CancellationTokenSource())
            {
                try
                {
                    using (HttpResponseMessage response = await s_Client.SendAsync(message, cancel.Token).ConfigureAwait(false))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                        int code = (int)response.StatusCode;
                        if (code >= 400)
                            Finish(Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase, body);
                        else
                            Finish(Result.Success, null, body);
                    }
                }
                catch (OperationCanceledException)
                {
                    Finish(Result.ConnectionError, "Request timeout", null);
                }
                catch (Exception e)
                {
                    Finish(Result.ConnectionError, e.InnerException != null ? e.InnerException.Message : e.Message, null);
                }
                finally
                {
                    message.Dispose();
                }
            }
        }

        void Finish(Result outcome, string errorText, byte[] body)
        {
            error = errorText;
            if (body != null && downloadHandler != null) downloadHandler.Receive(body);
            result = outcome;
            m_IsDone = true;
        }

        public void Dispose()
        {
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }
    }
}
