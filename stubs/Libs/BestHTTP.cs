// Stand-in for BestHTTP (HTTPRequest, HTTPResponse, HTTPMethods): sends for real with HttpClient and calls back on the caller's SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// Only four methods exist here, while BestHTTP's HTTPMethods also has Head, Patch, Merge,
    /// Options and Connect.
    /// </summary>
    public enum HTTPMethods { Get, Post, Put, Delete }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        // Time allowed for the answer after connecting.
        static readonly TimeSpan ResponseTimeout = TimeSpan.FromSeconds(60);

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public byte[] RawData { get; set; }
        public bool DisableCache { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
        }

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        // Sends on the thread pool; the callback gets the response, or null when no answer came (refused, timed out).
        public HTTPRequest Send()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    response = await Execute();
                }
                catch (Exception)
                {
                }
                if (callback == null)
                    return;
                if (context != null)
                    context.Post(_ => callback(this, response), null);
                else
                    callback(this, response);
            });
            return this;
        }

        async Task<HTTPResponse> Execute()
        {
            using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri))
            using (CancellationTokenSource cts = new CancellationTokenSource(ConnectTimeout + ResponseTimeout))
            {
                string contentType = null;
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        contentType = h.Value;
                    else
                        message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (DisableCache && !message.Headers.Contains("Cache-Control"))
                    message.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
                if (RawData != null)
                {
                    message.Content = new ByteArrayContent(RawData);
                    if (contentType != null)
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (HttpResponseMessage answer = await client.SendAsync(message, cts.Token))
                {
                    string text = await answer.Content.ReadAsStringAsync(cts.Token);
                    return new HTTPResponse((int)answer.StatusCode, text);
                }
            }
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; }
        public string DataAsText { get; }

        internal HTTPResponse(int statusCode, string text)
        {
            StatusCode = statusCode;
            DataAsText = text;
        }

        public bool IsSuccess
        {
            // BestHTTP's IsSuccess also counts 304 (Not Modified) as success; here any status
            // outside 200 to 299 is a failure.
            get { return StatusCode >= 200 && StatusCode < 300; }
        }
    }
}
