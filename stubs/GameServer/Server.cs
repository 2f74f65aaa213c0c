// Stand-in for the game server and its file host (CDN): the HTTP side. GET serves the files the
// client fetches before login, the master data zip and the uploaded profile pictures; POST /rb/{session}/{first}/{last} answers a
// batch of game actions (Protocol). Requests are handled one at a time, in the order they come.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        HttpListener listener;

        public Server(int port, string dataFolder)
        {
            Url = "http://localhost:" + port;
            Master = new MasterData(dataFolder, Url);
            Users = new UserStore();
            Protocol = new Protocol(this);
        }

        /// <summary>The server's own address, the one the server info hands the client.</summary>
        public string Url { get; private set; }
        public MasterData Master { get; private set; }
        public UserStore Users { get; private set; }
        public Protocol Protocol { get; private set; }

        public void Start()
        {
            if (Master.Version == null)
                Master.Load();
            var listening = listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(() => Serve(listening)) { IsBackground = true, Name = "GameServer" }.Start();
        }

        /// <summary>Stops answering; a later Start answers again, with the users it keeps.</summary>
        public void Stop()
        {
            if (listener != null)
                listener.Close();
        }

        void Serve(HttpListener listener)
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
                    return; // stopped
                }
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Reply(context.Response, 500, Encoding.UTF8.GetBytes(e.Message), null);
                }
            }
        }

        void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST" && path.StartsWith("/rb/"))
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                byte[] answer = Encoding.UTF8.GetBytes(Protocol.Answer(path, body));
                if ((request.Headers["Accept-Encoding"] ?? string.Empty).Contains("melvator-gzip"))
                {
                    Reply(response, 200, Gzip(answer), "melvator-gzip");
                }
                else
                {
                    Reply(response, 200, answer, null);
                }
                return;
            }

            byte[] file = null;
            if (request.HttpMethod == "GET" && path.StartsWith("/profile/"))
                Users.Pictures.TryGetValue(path.Substring("/profile/".Length), out file);
            else if (request.HttpMethod == "GET")
                file = Master.GetFile(Uri.UnescapeDataString(path));
            if (file == null)
            {
                Reply(response, 404, Encoding.UTF8.GetBytes("not found: " + path), null);
                return;
            }
            Reply(response, 200, file, null);
        }

        static void Reply(HttpListenerResponse response, int status, byte[] body, string contentEncoding)
        {
            response.StatusCode = status;
            if (contentEncoding != null)
                response.AddHeader("content-encoding", contentEncoding);
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.OutputStream.Close();
        }

        public static byte[] Gzip(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                    gzip.Write(data, 0, data.Length);
                return output.ToArray();
            }
        }
    }
}
