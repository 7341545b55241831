// Stand-in for UnityEngine.Networking: UnityWebRequest does real HTTP through HttpClient, with every
// https://*.platform.example address sent to PLATFORM_URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient http = new();
        readonly Dictionary<string, string> headers = new();
        volatile bool done;
        public string url { get; }
        public string method { get; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public bool isDone => done;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            var request = new UnityWebRequest(url, "POST")
            {
                uploadHandler = new UploadHandlerRaw(form.data),
                downloadHandler = new DownloadHandlerBuffer()
            };
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return request;
        }

        /// <summary>
        /// Unlike Unity, whose Dispose also disposes the handlers and ends the request, this stub
        /// only drops the handler references. A send already under way keeps running, and a body
        /// that arrives afterwards is discarded because downloadHandler is then null.
        /// </summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Send);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Send()
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), Engine.Resolve(url));
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var header in headers)
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using var response = await http.SendAsync(message);
                var body = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = body;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            }
            catch (HttpRequestException)
            {
                result = Result.ConnectionError;
            }
            done = true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        public UnityWebRequestAsyncOperation(UnityWebRequest request) => webRequest = request;
        public override bool isDone => webRequest.isDone;
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) => this.data = data;
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }
}

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new();
        public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value));
        public byte[] data => new FormUrlEncodedContent(fields).ReadAsByteArrayAsync().Result;
    }
}
