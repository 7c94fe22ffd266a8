// Stand-in for the Unity engine (UnityEngine): WWW, a real HTTP request run in the background with HttpClient.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// This WWWForm has no AddField, and a request with a form posts an empty body. Unity's WWWForm
    /// carries its added fields into the POST.
    /// </summary>
    public class WWWForm { }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;
        string _text = "", _error;
        volatile bool done;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    using (var response = form == null ? await client.GetAsync(url, cancel.Token)
                        : await client.PostAsync(url, new FormUrlEncodedContent(new System.Collections.Generic.KeyValuePair<string, string>[0]), cancel.Token))
                    {
                        _text = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { _error = e.Message; }
                done = true;
            });
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public string text { get { return done ? _text : ""; } }
        public string error { get { return done ? _error : null; } }

        public void Dispose() { if (!done) cancel.Cancel(); }
    }
}
