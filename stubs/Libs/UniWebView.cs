// Stand-in for UniWebView (a native web view; no browser here): loads the page and runs its scripts in Jint, with
// window, timers, console, location, btoa/atob and a WebSocket on System.Net.WebSockets. A navigation to an added URL
// scheme (scheme://path?a=1&b=2) is raised as OnMessageReceived. All script runs on the frame loop's thread: the
// SynchronizationContext current when Load is called; results and events are posted to it, as a web view answers later.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Jint;
using Jint.Native;
using UnityEngine;
using JsEngine = Jint.Engine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public class UniWebViewMessage
{
    public string RawMessage { get; set; }
    public string Path { get; set; }
    // Query values, percent-decoded once.
    public Dictionary<string, string> Args { get; set; }
}

public class UniWebViewNativeResultPayload
{
    public string identifier;
    // "0" when the script ran; "-1" with the error message in data when it threw.
    public string resultCode;
    public string data;
}

public static class UniWebViewHelper
{
    public static string StreamingAssetURLForPath(string path)
    {
        return "file://" + Path.Combine(Application.streamingAssetsPath, path);
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate bool ShouldCloseDelegate(UniWebView webView);
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);

    // Never raised: there is no back button or close gesture here.
#pragma warning disable 67
    public event ShouldCloseDelegate OnShouldClose;
#pragma warning restore 67
    public event PageFinishedDelegate OnPageFinished;
    public event MessageReceivedDelegate OnMessageReceived;

    /// <summary>
    /// Only stored in this stub, unlike UniWebView, where setting Frame moves and resizes the
    /// native view.
    /// </summary>
    public Rect Frame { get; set; }

    // What the page's scripts see besides the language itself; the __ names are the bridge to this class.
    const string Prelude = @"
(function (w) {
    var timers = {}, nextTimer = 1;
    function schedule(fn, ms, args, repeat) {
        var id = nextTimer++;
        timers[id] = { fn: fn, args: args, repeat: repeat };
        __schedule(id, Number(ms) || 0, repeat);
        return id;
    }
    w.setTimeout = function (fn, ms) { return schedule(fn, ms, Array.prototype.slice.call(arguments, 2), false); };
    w.setInterval = function (fn, ms) { return schedule(fn, ms, Array.prototype.slice.call(arguments, 2), true); };
    w.clearTimeout = w.clearInterval = function (id) {
        if (timers[id]) { delete timers[id]; __unschedule(id); }
    };
    w.__fireTimer = function (id) {
        var t = timers[id];
        if (!t) return;
        if (!t.repeat) delete timers[id];
        t.fn.apply(w, t.args);
    };

    function text(args) {
        return Array.prototype.map.call(args, function (a) {
            if (a && typeof a === 'object') { try { return JSON.stringify(a); } catch (e) { } }
            return String(a);
        }).join(' ');
    }
    w.console = {
        log: function () { __log('log', text(arguments)); },
        info: function () { __log('log', text(arguments)); },
        debug: function () { __log('log', text(arguments)); },
        warn: function () { __log('warn', text(arguments)); },
        error: function () { __log('error', text(arguments)); }
    };

    var location = { assign: function (url) { __navigate(String(url)); }, toString: function () { return __pageUrl; } };
    location.replace = location.assign;
    Object.defineProperty(location, 'href', { get: function () { return __pageUrl; }, set: location.assign });
    Object.defineProperty(w, 'location', { get: function () { return location; }, set: location.assign });

    var sockets = {};
    function WebSocket(url) {
        this.url = String(url);
        this.readyState = 0;
        this.onopen = this.onmessage = this.onclose = this.onerror = null;
        this._id = __wsOpen(this.url);
        sockets[this._id] = this;
    }
    WebSocket.CONNECTING = 0; WebSocket.OPEN = 1; WebSocket.CLOSING = 2; WebSocket.CLOSED = 3;
    WebSocket.prototype.send = function (data) {
        if (this.readyState === 0) throw new Error('InvalidStateError: the WebSocket is still connecting');
        if (this.readyState === 1) __wsSend(this._id, String(data));
    };
    WebSocket.prototype.close = function (code, reason) {
        if (this.readyState > 1) return;
        this.readyState = 2;
        __wsClose(this._id, code === undefined ? 1000 : Number(code), reason === undefined ? '' : String(reason));
    };
    w.WebSocket = WebSocket;
    w.__socketEvent = function (id, kind, data, code, reason) {
        var ws = sockets[id];
        if (!ws) return;
        if (kind === 'open') ws.readyState = 1;
        if (kind === 'close') { ws.readyState = 3; delete sockets[id]; }
        var ev = { type: kind, target: ws };
        if (kind === 'message') ev.data = data;
        if (kind === 'close') { ev.code = code; ev.reason = reason; ev.wasClean = code === 1000; }
        if (typeof ws['on' + kind] === 'function') ws['on' + kind].call(ws, ev);
    };
})(this);
";

    class Socket
    {
        public readonly ClientWebSocket ws = new ClientWebSocket();
        public readonly CancellationTokenSource cts = new CancellationTokenSource();
        // Sends and the closing handshake go one after another.
        public Task sending = Task.CompletedTask;
    }

    readonly HashSet<string> schemes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<int, Timer> timers = new Dictionary<int, Timer>();
    readonly Dictionary<int, Socket> sockets = new Dictionary<int, Socket>();
    readonly object gate = new object();
    SynchronizationContext loop;
    JsEngine js;
    int nextSocket;
    int nextEvaluation;
    bool closed;

    /// <summary>
    /// Empty here, so it has no effect, unlike UniWebView, which turns on remote debugging of the
    /// web content.
    /// </summary>
    public static void SetWebContentsDebuggingEnabled(bool enabled)
    {
    }

    /// <summary>
    /// Empty here, unlike UniWebView, where this decides whether the device back button closes the
    /// view.
    /// </summary>
    public void SetBackButtonEnabled(bool enabled)
    {
    }

    /// <summary>
    /// Empty here, so nothing is cleared, unlike UniWebView, which removes the web view's cached
    /// data.
    /// </summary>
    public void CleanCache()
    {
    }

    /// <summary>
    /// Always returns true, shows nothing and never calls completionHandler, unlike UniWebView,
    /// which shows the view with the given fade and edge transition and calls completionHandler
    /// when the showing finishes.
    /// </summary>
    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        return true;
    }

    public void AddUrlScheme(string scheme)
    {
        schemes.Add(scheme);
    }

    // The page loads on the loop after this call returns, so handlers added right after Load see OnPageFinished.
    public void Load(string url, bool skipEncoding = false, string readAccessURL = null)
    {
        // skipEncoding and readAccessURL are ignored, and only local files load: a remote URL
        // fails the File.Exists check in LoadPage, logs an error and raises no event, whereas
        // UniWebView loads it over the network.
        Post(() => LoadPage(url));
    }

    public void EvaluateJavaScript(string jsString, Action<UniWebViewNativeResultPayload> completionHandler = null)
    {
        string id = (++nextEvaluation).ToString();
        Post(() =>
        {
            UniWebViewNativeResultPayload payload = new UniWebViewNativeResultPayload { identifier = id, resultCode = "0", data = "" };
            try
            {
                if (js == null)
                    throw new InvalidOperationException("no page is loaded");
                JsValue result = js.Evaluate(jsString);
                js.Advanced.ProcessTasks();
                if (!result.IsUndefined() && !result.IsNull())
                    payload.data = result.ToString();
            }
            catch (Exception e)
            {
                payload.resultCode = "-1";
                payload.data = e.Message;
            }
            if (completionHandler != null)
                completionHandler(payload);
        });
    }

    void OnDestroy()
    {
        Shutdown();
    }

    // Runs on the loop, one at a time; nothing runs once the view is gone.
    void Post(Action action)
    {
        if (loop == null)
            loop = SynchronizationContext.Current ?? new SynchronizationContext();
        loop.Post(_ =>
        {
            lock (gate)
            {
                if (this == null)
                    Shutdown();
                if (!closed)
                    action();
            }
        }, null);
    }

    void LoadPage(string url)
    {
        string file = new Uri(url).LocalPath;
        if (!File.Exists(file))
        {
            Debug.LogError("UniWebView: page not found: " + url);
            return;
        }
        js = new JsEngine();
        js.SetValue("window", js.Global);
        js.SetValue("__pageUrl", url);
        js.SetValue("__log", new Action<string, string>(Log));
        js.SetValue("__navigate", new Action<string>(Navigate));
        js.SetValue("__schedule", new Action<int, double, bool>(Schedule));
        js.SetValue("__unschedule", new Action<int>(Unschedule));
        js.SetValue("__wsOpen", new Func<string, int>(SocketOpen));
        js.SetValue("__wsSend", new Action<int, string>(SocketSend));
        js.SetValue("__wsClose", new Action<int, int, string>(SocketClose));
        js.SetValue("btoa", new Func<string, string>(s => Convert.ToBase64String(Encoding.Latin1.GetBytes(s))));
        js.SetValue("atob", new Func<string, string>(s => Encoding.Latin1.GetString(Convert.FromBase64String(s))));
        js.Execute(Prelude);

        string dir = Path.GetDirectoryName(file);
        foreach (Match m in Regex.Matches(File.ReadAllText(file), @"<script\b([^>]*)>(.*?)</script\s*>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            Match src = Regex.Match(m.Groups[1].Value, @"\bsrc\s*=\s*[""']([^""']+)[""']", RegexOptions.IgnoreCase);
            string name = src.Success ? Path.Combine(dir, src.Groups[1].Value) : file;
            try
            {
                js.Execute(src.Success ? File.ReadAllText(name) : m.Groups[2].Value, name);
                js.Advanced.ProcessTasks();
            }
            catch (Exception e)
            {
                Debug.LogError("UniWebView: script error in " + name + ": " + e.Message);
            }
        }
        // The status code is always 200 here, unlike UniWebView, which passes the status the page
        // load actually got.
        if (OnPageFinished != null)
            OnPageFinished(this, 200, url);
    }

    // Calls a page function from the loop; a script error is logged as a browser console would.
    void CallPage(string function, params object[] args)
    {
        if (js == null)
            return;
        try
        {
            js.Invoke(function, args);
            js.Advanced.ProcessTasks();
        }
        catch (Exception e)
        {
            Debug.LogError("UniWebView: script error: " + e.Message);
        }
    }

    void Log(string level, string text)
    {
        if (level == "error")
            Debug.LogError("[webview] " + text);
        else if (level == "warn")
            Debug.LogWarning("[webview] " + text);
        else
            Debug.Log("[webview] " + text);
    }

    void Navigate(string url)
    {
        int colon = url.IndexOf("://", StringComparison.Ordinal);
        // A URL whose scheme was not added is dropped with a warning here, unlike UniWebView,
        // which loads it in the view.
        if (colon <= 0 || !schemes.Contains(url.Substring(0, colon)))
        {
            Debug.LogWarning("UniWebView: navigation to " + url + " ignored (only the added URL schemes are handled)");
            return;
        }
        string rest = url.Substring(colon + 3);
        int query = rest.IndexOf('?');
        UniWebViewMessage message = new UniWebViewMessage
        {
            RawMessage = url,
            Path = Uri.UnescapeDataString((query < 0 ? rest : rest.Substring(0, query)).TrimEnd('/')),
            Args = new Dictionary<string, string>()
        };
        if (query >= 0)
        {
            foreach (string pair in rest.Substring(query + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                message.Args[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
        }
        Post(() =>
        {
            if (OnMessageReceived != null)
                OnMessageReceived(this, message);
        });
    }

    void Schedule(int id, double ms, bool repeat)
    {
        long due = (long)Math.Max(0, ms);
        timers[id] = new Timer(_ => Post(() =>
        {
            if (!timers.ContainsKey(id))
                return;
            if (!repeat)
                Unschedule(id);
            CallPage("__fireTimer", id);
        }), null, due, repeat ? Math.Max(1, due) : Timeout.Infinite);
    }

    void Unschedule(int id)
    {
        Timer t;
        if (timers.Remove(id, out t))
            t.Dispose();
    }

    int SocketOpen(string url)
    {
        int id = ++nextSocket;
        Socket s = new Socket();
        sockets[id] = s;
        Task.Run(() => RunSocket(id, s, url));
        return id;
    }

    // Connects, then receives until the socket closes; each event goes to the page on the loop.
    async Task RunSocket(int id, Socket s, string url)
    {
        try
        {
            await s.ws.ConnectAsync(new Uri(url), s.cts.Token);
            SocketEvent(id, "open");
            byte[] buffer = new byte[16384];
            MemoryStream message = new MemoryStream();
            while (true)
            {
                WebSocketReceiveResult r = await s.ws.ReceiveAsync(new ArraySegment<byte>(buffer), s.cts.Token);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    if (s.ws.State == WebSocketState.CloseReceived)
                        await s.ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    SocketEvent(id, "close", null, (int?)s.ws.CloseStatus ?? 1005, s.ws.CloseStatusDescription ?? "");
                    return;
                }
                message.Write(buffer, 0, r.Count);
                if (r.EndOfMessage)
                {
                    SocketEvent(id, "message", Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                    message.SetLength(0);
                }
            }
        }
        catch (Exception)
        {
            SocketEvent(id, "error");
            SocketEvent(id, "close", null, 1006, "");
        }
    }

    void SocketEvent(int id, string kind, string data = null, int code = 0, string reason = "")
    {
        Post(() =>
        {
            if (kind == "close")
                sockets.Remove(id);
            CallPage("__socketEvent", id, kind, data, code, reason);
        });
    }

    void SocketSend(int id, string data)
    {
        Socket s;
        if (!sockets.TryGetValue(id, out s))
            return;
        byte[] bytes = Encoding.UTF8.GetBytes(data);
        s.sending = s.sending.ContinueWith(_ => s.ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
    }

    // Starts the closing handshake (a socket still connecting is dropped); the close event comes from the receive loop.
    void SocketClose(int id, int code, string reason)
    {
        Socket s;
        if (!sockets.TryGetValue(id, out s))
            return;
        if (s.ws.State != WebSocketState.Open)
        {
            s.cts.Cancel();
            return;
        }
        s.sending = s.sending.ContinueWith(_ => s.ws.CloseOutputAsync((WebSocketCloseStatus)code, reason, CancellationToken.None)).Unwrap();
        s.cts.CancelAfter(TimeSpan.FromSeconds(5));
    }

    // The view is gone: stop the timers, close the sockets, drop the page.
    void Shutdown()
    {
        if (closed)
            return;
        closed = true;
        foreach (Timer t in timers.Values)
            t.Dispose();
        timers.Clear();
        foreach (Socket s in sockets.Values)
        {
            Socket socket = s;
            socket.sending.ContinueWith(_ => socket.ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None)).Unwrap()
                .ContinueWith(_ => socket.cts.CancelAfter(TimeSpan.FromSeconds(1)));
        }
        sockets.Clear();
        js = null;
    }
}
