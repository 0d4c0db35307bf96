// Stand-in for the servers Wellevia talks to that can't be had here (the Wellevia web service, YouTube, Facebook):
// one HttpListener on http://127.0.0.1:<port>/ dispatching to the YouTube, Facebook and SOAP web service stand-ins.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Wellevia.StubServer
{
    public static class Program
    {
        #region Main

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono Wellevia.StubServer.exe <port> [stateDir]");
                return 2;
            }

            Start(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine("Wellevia stub server listening on http://127.0.0.1:" + port + "/");
            new ManualResetEvent(false).WaitOne();
            return 0;
        }

        #endregion

        #region Listener

        /// Starts the listener on 127.0.0.1:port; state of the web service is kept in stateDir when given.
        public static HttpListener Start(int port, string stateDir)
        {
            if (!string.IsNullOrEmpty(stateDir))
                Directory.CreateDirectory(stateDir);

            var soapService = new SoapService(stateDir);

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();

            var thread = new Thread(() => Listen(listener, soapService)) { IsBackground = true, Name = "StubServer" };
            thread.Start();
            return listener;
        }

        private static void Listen(HttpListener listener, SoapService soapService)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Dispatch(context, soapService));
            }
        }

        private static void Dispatch(HttpListenerContext context, SoapService soapService)
        {
            try
            {
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);

                if (YouTubeService.Handle(context) || FacebookService.Handle(context) || soapService.Handle(context))
                    return;

                if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/")
                    Respond(context, 200, "text/plain", "OK");
                else
                    Respond(context, 404, "text/plain", "Not found");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    Respond(context, 500, "text/plain", ex.Message);
                }
                catch (Exception)
                {
                }
            }
        }

        /// Writes a whole text answer and closes the response.
        public static void Respond(HttpListenerContext context, int status, string contentType, string text)
        {
            var bytes = new UTF8Encoding(false).GetBytes(text ?? string.Empty);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        #endregion
    }
}
