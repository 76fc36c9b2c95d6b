// Stand-in for the live-stream server, which cannot be had here: the SignalR 2 hub "VideoStreamHub"
// that VideoStreamManagerViewModel sends camera frames to. On loopback it speaks the HTTP side of the
// SignalR 2 protocol that Microsoft.AspNet.SignalR.Client 2.4.2 uses (negotiate, serverSentEvents
// connect/reconnect with keep-alives, start, send, abort; websockets are declined) and answers the
// two hub methods the program calls. Frames are kept in memory, the latest optionally in a file.
// Usage: StreamServer.exe [--url http://127.0.0.1:8085/] [--frame latest.jpg]; the program is given
// {url}signalr, to which HubConnection adds one more "/signalr": requests under any .../signalr/ are served.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace StreamServer
{
    public class VideoStreamInfo
    {
        public string Id { get; set; }
        public int Port { get; set; }
        public string Password { get; set; }
        public bool IsLive { get; set; }
    }

    class LiveStream
    {
        public VideoStreamInfo Info;
        public int Width, Height, Fps, Frames;
        public byte[] Frame;
    }

    class HubException : Exception
    {
        public HubException(string message) : base(message) { }
    }

    static class Program
    {
        const string Protocol = "2.1";
        const int KeepAliveTimeout = 20; // seconds without a message before the client reconnects
        static readonly Dictionary<string, ManualResetEvent> connections = new Dictionary<string, ManualResetEvent>(); // token -> aborted
        static readonly Dictionary<string, LiveStream> streams = new Dictionary<string, LiveStream>();
        static readonly object sync = new object();
        static string framePath;

        static int Main(string[] args)
        {
            string url = "http://127.0.0.1:8085/";
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 < args.Length && args[i] == "--url") url = args[i + 1];
                else if (i + 1 < args.Length && args[i] == "--frame") framePath = args[i + 1];
                else { Console.Error.WriteLine("usage: StreamServer.exe [--url http://127.0.0.1:8085/] [--frame latest.jpg]"); return 2; }
            }
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("Stream server stand-in: hub VideoStreamHub at {0}signalr", url);
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = request.Url.AbsolutePath.TrimEnd('/');
                int slash = path.LastIndexOf('/');
                string action = path.Substring(slash + 1), baseUrl = path.Substring(0, slash);
                string token = request.QueryString["connectionToken"], transport = request.QueryString["transport"];
                ManualResetEvent aborted = null;
                if (token != null)
                    lock (sync) connections.TryGetValue(token, out aborted);
                if (!baseUrl.EndsWith("/signalr", StringComparison.OrdinalIgnoreCase))
                    Reply(response, 404, "Not a SignalR address");
                else if (action == "negotiate")
                    Reply(response, 200, Negotiate(baseUrl));
                else if (aborted == null)
                    Reply(response, 403, "Unrecognized connection token");
                else if (action != "abort" && action != "send" && transport != "serverSentEvents")
                    Reply(response, 400, "Unsupported transport: " + transport);
                else if (action == "connect" || action == "reconnect")
                    ServerSentEvents(response, aborted, action == "connect");
                else if (action == "start")
                    Reply(response, 200, "{\"Response\":\"started\"}");
                else if (action == "send")
                    Reply(response, 200, Send(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()));
                else if (action == "abort")
                {
                    lock (sync) connections.Remove(token);
                    aborted.Set();
                    Reply(response, 200, "");
                }
                else
                    Reply(response, 404, "Unknown action: " + action);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0} {1}: {2}", request.HttpMethod, request.Url.PathAndQuery, e.Message);
                try { Reply(response, 500, e.Message); } catch { }
            }
        }

        static string Negotiate(string baseUrl)
        {
            string token = Guid.NewGuid().ToString("N");
            // A token stays known until an abort names it; a SignalR 2 server also drops a
            // connection whose client has been gone for the disconnect timeout, which this server
            // only advertises.
            lock (sync) connections[token] = new ManualResetEvent(false);
            // The connection token and the connection id are the same string here; a SignalR 2
            // server hands out a protected token that differs from the id.
            return JsonConvert.SerializeObject(new
            {
                Url = baseUrl, ConnectionToken = token, ConnectionId = token, KeepAliveTimeout, DisconnectTimeout = 30,
                ConnectionTimeout = 110, TryWebSockets = false, ProtocolVersion = Protocol, TransportConnectTimeout = 5, LongPollDelay = 0
            });
        }

        // The event stream of one connection: the init message on connect, then a keep-alive every
        // third of the timeout until the client aborts or goes away.
        static void ServerSentEvents(HttpListenerResponse response, ManualResetEvent aborted, bool connect)
        {
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            using (var writer = new StreamWriter(response.OutputStream, new UTF8Encoding(false)))
            {
                // After this init message the stream carries only keep-alives; a SignalR 2 server
                // also delivers hub calls to the client on this stream.
                writer.Write("data: initialized\n\n" + (connect ? "data: {\"C\":\"0\",\"S\":1,\"M\":[]}\n\n" : ""));
                writer.Flush();
                while (!aborted.WaitOne(KeepAliveTimeout * 1000 / 3))
                {
                    writer.Write("data: {}\n\n");
                    writer.Flush();
                }
            }
        }

        // A hub invocation {"H","M","A","I"} sent as the form field data; answered {"I","R"} or {"I","E"}.
        static string Send(string form)
        {
            string data = form.Split('&').Where(p => p.StartsWith("data=")).Select(p => WebUtility.UrlDecode(p.Substring(5))).FirstOrDefault();
            var invocation = JObject.Parse(data ?? throw new ArgumentException("No data in the send request"));
            var args = (JArray)invocation["A"] ?? new JArray();
            var result = new JObject { ["I"] = invocation["I"] };
            // Only hub-resolution, format and argument errors become an "E" result; any other
            // failure, such as a number too large for int or a failed write to the frame file,
            // reaches Handle and is answered with HTTP 500, whereas a SignalR 2 hub reports
            // exceptions from hub methods in the result.
            try
            {
                if (!string.Equals((string)invocation["H"], "VideoStreamHub", StringComparison.OrdinalIgnoreCase))
                    throw new HubException(string.Format("'{0}' Hub could not be resolved.", invocation["H"]));
                string method = (string)invocation["M"];
                if (string.Equals(method, "StartVideoStream", StringComparison.OrdinalIgnoreCase) && args.Count == 4)
                    result["R"] = JObject.FromObject(StartVideoStream((string)args[0], (int)args[1], (int)args[2], (int)args[3]));
                else if (string.Equals(method, "NewFrame", StringComparison.OrdinalIgnoreCase) && args.Count == 2)
                    NewFrame((string)args[0], (string)args[1]);
                else
                    throw new HubException(string.Format("'{0}' method with {1} argument(s) could not be resolved.", method, args.Count));
            }
            catch (Exception e) when (e is HubException || e is FormatException || e is ArgumentException)
            {
                result["E"] = e.Message;
            }
            return result.ToString(Formatting.None);
        }

        // Opens a live stream under the name (replacing an earlier one of that name): a new id, a
        // free loopback port for it and a generated password.
        static VideoStreamInfo StartVideoStream(string name, int width, int height, int fps)
        {
            var bytes = new byte[6];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var info = new VideoStreamInfo { Id = Guid.NewGuid().ToString("N"), Port = ((IPEndPoint)probe.LocalEndpoint).Port, Password = BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant(), IsLive = true };
            probe.Stop();
            lock (sync) streams[name] = new LiveStream { Info = info, Width = width, Height = height, Fps = fps };
            Console.WriteLine("stream {0} opened for '{1}': {2}x{3} at {4} fps, port {5}", info.Id, name, width, height, fps, info.Port);
            return info;
        }

        // Keeps the frame as the stream's latest after checking that it decodes as a JPEG.
        static void NewFrame(string name, string base64)
        {
            LiveStream stream;
            lock (sync) streams.TryGetValue(name ?? "", out stream);
            if (stream == null)
                throw new HubException(string.Format("No live stream '{0}': call StartVideoStream first.", name));
            byte[] jpeg = Convert.FromBase64String(base64 ?? "");
            Size size;
            try
            {
                using (var image = Image.FromStream(new MemoryStream(jpeg)))
                    size = image.RawFormat.Equals(ImageFormat.Jpeg) ? image.Size : Size.Empty;
            }
            catch (ArgumentException) { size = Size.Empty; }
            if (size.IsEmpty)
                throw new HubException("The frame is not a JPEG image.");
            int count;
            lock (stream)
            {
                stream.Frame = jpeg;
                count = ++stream.Frames;
                if (framePath != null) File.WriteAllBytes(framePath, jpeg);
            }
            Console.WriteLine("stream {0}: frame {1}, {2} bytes, {3}x{4} JPEG", stream.Info.Id, count, jpeg.Length, size.Width, size.Height);
        }

        static void Reply(HttpListenerResponse response, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = status == 200 ? "application/json; charset=UTF-8" : "text/plain; charset=UTF-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
