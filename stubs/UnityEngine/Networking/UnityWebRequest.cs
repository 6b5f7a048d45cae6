// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): real HTTP through one shared HttpClient.
// SendWebRequest runs the call on a thread-pool task; the coroutine that yields the returned operation
// resumes once it is done. Only loopback hosts (localhost, 127.x, ::1) are contacted: any other host
// fails as unreachable (responseCode 0), so the game's built-in LAN address is never called.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        private readonly string url;
        private readonly string method;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        // Ignored: HttpClient picks the transfer encoding.
        public bool chunkedTransfer { get; set; }

        // The HTTP status, or 0 when no answer came.
        public long responseCode { get; private set; }

        // Null on a 2xx answer; else the failure or "HTTP/1.1 <code> <reason>".
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        // As in Unity, the string is sent URL-encoded as a form body.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? "")));
            upload.defaultContentType = "application/x-www-form-urlencoded";
            return new UnityWebRequest(uri, "POST") { uploadHandler = upload, downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                try
                {
                    await Exchange();
                }
                finally
                {
                    op.Finish();
                }
            });
            return op;
        }

        public void Dispose()
        {
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.body ?? new byte[0]);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.defaultContentType);
            }
            foreach (var h in headers)
            {
                if (message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                {
                    continue;
                }
                // A content header (Content-Type...) goes on the body, replacing the default.
                if (message.Content != null)
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return message;
        }

        private async Task Exchange()
        {
            HttpRequestMessage message = null;
            try
            {
                message = BuildMessage();
                if (!IsLoopback(message.RequestUri))
                {
                    throw new HttpRequestException("Cannot connect to destination host (only loopback hosts are allowed here)");
                }
                using (HttpResponseMessage response = await client.SendAsync(message).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (downloadHandler != null)
                    {
                        downloadHandler.body = body;
                    }
                    int code = (int)response.StatusCode;
                    error = code >= 200 && code < 300 ? null : "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                    responseCode = code;
                }
            }
            catch (Exception e)
            {
                responseCode = 0;
                error = e.Message;
            }
            finally
            {
                message?.Dispose();
            }
        }

        private static bool IsLoopback(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri)
            {
                return false;
            }
            if (uri.IsLoopback)
            {
                return true;
            }
            return IPAddress.TryParse(uri.Host.Trim('[', ']'), out IPAddress ip) && IPAddress.IsLoopback(ip);
        }
    }
}
