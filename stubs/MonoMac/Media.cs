// Stand-in for MonoMac (Cocoa) for running Wellevia on Mono: QTKit (movies played by the clock) and WebKit (a web view loading over HTTP).
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using MonoMac.AppKit;
using MonoMac.Foundation;

namespace MonoMac.QTKit
{
    public struct QTTime
    {
        public long TimeValue;
        public int TimeScale;
        public QTTime(long timeValue, int timeScale) { TimeValue = timeValue; TimeScale = timeScale; }
    }

    /// <summary>A movie from a file or URL: its duration is read from the file (TagLib); it plays by the clock.</summary>
    public class QTMovie : NSObject
    {
        const int Scale = 600;
        double _Position;
        DateTime? _Started;

        public QTMovie(NSUrl url, out NSError error)
        {
            error = null;
            try
            {
                if (url.IsFileUrl)
                    Open(url.Path);
                else
                {
                    var temp = Path.Combine(Path.GetTempPath(), "qtmovie-" + Guid.NewGuid().ToString("N") + Path.GetExtension(new Uri(url.AbsoluteString).AbsolutePath));
                    using (var client = new WebClient())
                        client.DownloadFile(url.AbsoluteString, temp);
                    Open(temp);
                }
            }
            catch (Exception e)
            {
                error = new NSError("The movie could not be opened: " + e.GetBaseException().Message);
            }
        }

        public QTMovie(string fileName, out NSError error)
        {
            error = null;
            try { Open(fileName); }
            catch (Exception e) { error = new NSError("The movie could not be opened: " + e.GetBaseException().Message); }
        }

        public string FileName { get; private set; }
        public double DurationSeconds { get; private set; }
        public float Volume { get; set; } = 1;

        void Open(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("No such file", fileName);
            FileName = fileName;
            using (var file = TagLib.File.Create(fileName))
                DurationSeconds = file.Properties.Duration.TotalSeconds;
        }

        double Seconds
        {
            get
            {
                var s = _Position + (_Started == null ? 0 : (DateTime.UtcNow - _Started.Value).TotalSeconds);
                return Math.Min(s, DurationSeconds);
            }
        }


        public QTTime Duration { get { return new QTTime((long)(DurationSeconds * Scale), Scale); } }

        public QTTime CurrentTime
        {
            get { return new QTTime((long)(Seconds * Scale), Scale); }
            set
            {
                _Position = Math.Max(0, Math.Min(DurationSeconds, value.TimeScale == 0 ? 0 : (double)value.TimeValue / value.TimeScale));
                if (_Started != null)
                    _Started = DateTime.UtcNow;
            }
        }

        public void Play()
        {
            if (_Started != null)
                return;
            if (_Position >= DurationSeconds)
                _Position = 0;
            _Started = DateTime.UtcNow;
            NSConsole.WriteLine("[play] " + Path.GetFileName(FileName));
        }

        public void Autoplay() { Play(); }

        public void Stop()
        {
            if (_Started == null)
                return;
            _Position = Seconds;
            _Started = null;
            NSConsole.WriteLine("[stop] " + Path.GetFileName(FileName));
        }
    }

    [Register("QTMovieView")]
    public class QTMovieView : NSView
    {
        public QTMovieView() { }
        public QTMovieView(IntPtr handle) : base(handle) { }
        public QTMovieView(NSCoder coder) : base(coder) { }
        public QTMovieView(RectangleF frameRect) : base(frameRect) { }

        public QTMovie Movie { get; set; }

        public void Pause(NSObject sender) { if (Movie != null) Movie.Stop(); }
    }
}

namespace MonoMac.WebKit
{
    public class WebFrameEventArgs : EventArgs
    {
        public WebFrameEventArgs(WebFrame forFrame) { ForFrame = forFrame; }
        public WebFrame ForFrame { get; private set; }
    }

    public class WebFrame : NSObject
    {
        internal WebFrame(WebView view) { WebView = view; }
        public WebView WebView { get; private set; }
    }

    /// <summary>Loads MainFrameUrl over HTTP from the stand-in server (StandInServerUrl + host + path?query), following redirects one by one.</summary>
    [Register("WebView")]
    public class WebView : NSView
    {
        string _MainFrameUrl;
        int _Load;

        public WebView() { MainFrame = new WebFrame(this); }
        public WebView(IntPtr handle) : base(handle) { MainFrame = new WebFrame(this); }
        public WebView(NSCoder coder) : base(coder) { MainFrame = new WebFrame(this); }
        public WebView(RectangleF frameRect, string frameName, string groupName) : base(frameRect) { MainFrame = new WebFrame(this); }

        public event EventHandler<WebFrameEventArgs> ReceivedServerRedirectForProvisionalLoad;

        public WebFrame MainFrame { get; private set; }

        /// <summary>The last page's source text.</summary>

        public string MainFrameUrl
        {
            get { return _MainFrameUrl; }
            set
            {
                _MainFrameUrl = value;
                var load = ++_Load;
                new Thread(() => Load(value, load)) { IsBackground = true, Name = "webview" }.Start();
            }
        }

        static string ServerUrl { get { return ConfigurationManager.AppSettings["StandInServerUrl"] ?? "http://127.0.0.1:8765/"; } }

        /// <summary>http(s)://host/path?q becomes StandInServerUrl + host/path?q (the fragment stays behind).</summary>
        static string Map(string url)
        {
            var u = new Uri(url);
            return ServerUrl.TrimEnd('/') + "/" + u.Host + u.PathAndQuery;
        }

        /// <summary>A redirect's location back in the original form (https://host/path?q#f).</summary>
        static string Unmap(string location, string current)
        {
            var absolute = new Uri(new Uri(Map(current)), location).ToString();
            var server = ServerUrl.TrimEnd('/') + "/";
            if (absolute.StartsWith(server, StringComparison.OrdinalIgnoreCase))
                return new Uri(current).Scheme + "://" + absolute.Substring(server.Length);
            return absolute;
        }

        void Load(string url, int load)
        {
            try
            {
                for (int i = 0; i < 20 && load == _Load; i++)
                {
                    var request = (HttpWebRequest)WebRequest.Create(Map(url));
                    request.AllowAutoRedirect = false;
                    HttpWebResponse response;
                    try { response = (HttpWebResponse)request.GetResponse(); }
                    catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
                    string location;
                    int status;
                    using (response) // closed before the main thread is waited on: the page's handlers make requests of their own
                    {
                        location = response.Headers["Location"];
                        status = (int)response.StatusCode;
                    }
                    if (status / 100 == 3 && location != null)
                    {
                        url = Unmap(location, url);
                        var redirected = url;
                        NSRunLoopQueue.Invoke(() =>
                        {
                            if (load != _Load)
                                return;
                            _MainFrameUrl = redirected;
                            NSConsole.WriteLine("[web] redirect " + redirected);
                            var h = ReceivedServerRedirectForProvisionalLoad;
                            if (h != null)
                                h(this, new WebFrameEventArgs(MainFrame));
                        });
                        continue;
                    }
                    NSRunLoopQueue.Invoke(() =>
                    {
                        if (load != _Load)
                            return;
                        NSConsole.WriteLine("[web] loaded " + _MainFrameUrl);
                    });
                    return;
                }
            }
            catch (Exception e)
            {
                NSConsole.WriteLine("[web] failed " + url + ": " + e.GetBaseException().Message);
            }
        }
    }
}
