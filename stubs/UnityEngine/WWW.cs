// Stand-in for Unity's WWW: a real HTTP GET (or POST when given a body) through System.Net.Http on a
// background task; error is null on success, the status line on a non-2xx answer, else the exception's
// message (not Unity's code).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        internal static int inFlight;

        volatile bool done;
        string body = "", failure;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            foreach (var h in headers ?? new Dictionary<string, string>())
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                else
                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            if (request.Content != null && request.Content.Headers.ContentType == null)
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            Interlocked.Increment(ref inFlight);
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using var response = await client.SendAsync(request);
                body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    var reason = response.ReasonPhrase;
                    if (string.IsNullOrEmpty(reason)) reason = Regex.Replace(response.StatusCode.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
                    failure = $"{(int)response.StatusCode} {reason}";
                }
            }
            catch (Exception ex) { failure = ex.Message; }
            finally
            {
                Interlocked.Decrement(ref inFlight);
                done = true;
            }
        }

        public bool isDone => done;
        public string text => done ? body : "";
        public string error => done ? failure : null;
        /// <summary>
        /// Does nothing, so a request still running finishes in the background, unlike Unity, whose
        /// Dispose aborts an unfinished download and frees it.
        /// </summary>
        public void Dispose() { }
    }
}
