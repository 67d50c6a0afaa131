// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking): the request is handed on to
// System.Net.Http with the method, url, headers and body that were set, and the response body is
// read whatever its status.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly HttpClient client = new HttpClient();
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string method = "GET";
        public string url;
        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler;

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Sends the request; awaiting it waits for the whole response.
        /// </summary>
        public async Task SendWebRequest()
        {
            using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
            request.Content = new ByteArrayContent(uploadHandler?.data ?? Array.Empty<byte>());
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Content-Type and the other content headers belong to the body.
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            using HttpResponseMessage response = await client.SendAsync(request);
            if (downloadHandler != null)
            {
                downloadHandler.text = await response.Content.ReadAsStringAsync();
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }

    public class UploadHandlerRaw
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }

        public byte[] data { get; }
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; }
    }
}
