// Replacement of the web service and content hosts named in the code's URLs (stand-in; see README)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ServiceStub
{
    /// <summary>Starts the service in-process: ServiceHost.Start(port) (0 = any free port), then Stop().</summary>
    public static class ServiceHost
    {
        public static RunningService Start(int port)
        {
            string folder = Path.GetDirectoryName(typeof(ServiceHost).Assembly.Location);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            return new RunningService(listener, new ServiceData(folder));
        }
    }

    public sealed class RunningService
    {
        readonly TcpListener listener;
        readonly ServiceData data;
        readonly HashSet<TcpClient> clients = new HashSet<TcpClient>();
        bool stopped;

        public int Port { get; }

        internal RunningService(TcpListener listener, ServiceData data)
        {
            this.listener = listener;
            this.data = data;
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            lock (clients)
            {
                stopped = true;
                listener.Stop();
                foreach (TcpClient c in clients) c.Close();
                clients.Clear();
            }
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                lock (clients)
                {
                    if (stopped) { client.Close(); return; }
                    clients.Add(client);
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                using NetworkStream stream = client.GetStream();
                var input = new BufferedStream(stream);
                while (true)
                {
                    string requestLine = ReadLine(input);
                    while (requestLine == "") requestLine = ReadLine(input);
                    if (requestLine == null) break;
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string line = ReadLine(input); !string.IsNullOrEmpty(line); line = ReadLine(input))
                    {
                        int colon = line.IndexOf(':');
                        if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                    if (headers.TryGetValue("Content-Length", out string length))
                        for (long left = long.Parse(length); left > 0 && input.ReadByte() >= 0; left--) { }

                    string[] parts = requestLine.Split(' ');
                    Reply reply = parts.Length != 3 ? Reply.Error(400, "bad request line")
                        : parts[0] != "GET" && parts[0] != "HEAD" ? Reply.Error(405, "method not allowed")
                        : Answer(parts[1], headers);
                    Write(stream, reply, parts.Length == 3 && parts[0] == "HEAD");

                    bool close = headers.TryGetValue("Connection", out string connection)
                        ? connection.Equals("close", StringComparison.OrdinalIgnoreCase)
                        : parts.Length == 3 && parts[2] == "HTTP/1.0";
                    if (close) break;
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        Reply Answer(string target, Dictionary<string, string> headers)
        {
            string host, pathAndQuery;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                if (!Uri.TryCreate(target, UriKind.Absolute, out Uri uri)) return Reply.Error(400, "bad url");
                host = uri.Host;
                pathAndQuery = uri.PathAndQuery;
            }
            else
            {
                headers.TryGetValue("Host", out host);
                host = (host ?? "").Split(':')[0];
                pathAndQuery = target;
            }
            int mark = pathAndQuery.IndexOf('?');
            string path = mark < 0 ? pathAndQuery : pathAndQuery.Substring(0, mark);
            string query = mark < 0 ? "" : pathAndQuery.Substring(mark + 1);
            try { return data.Route(host.ToLowerInvariant(), path, query); }
            catch (Exception e) { return Reply.Error(500, e.Message); }
        }

        static void Write(Stream stream, Reply reply, bool headOnly)
        {
            string head = "HTTP/1.1 " + reply.Status + " " + Reason(reply.Status) + "\r\n"
                + "Content-Type: " + reply.ContentType + "\r\n"
                + "Content-Length: " + reply.Body.Length + "\r\n\r\n";
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            if (!headOnly) stream.Write(reply.Body, 0, reply.Body.Length);
            stream.Flush();
        }

        static string Reason(int status) => status switch
        {
            200 => "OK",
            400 => "Bad Request",
            404 => "Not Found",
            405 => "Method Not Allowed",
            _ => "Internal Server Error"
        };

        static string ReadLine(Stream input)
        {
            var bytes = new List<byte>();
            while (true)
            {
                int b = input.ReadByte();
                if (b < 0) return bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
                if (b == '\n') break;
                bytes.Add((byte)b);
            }
            if (bytes.Count > 0 && bytes[bytes.Count - 1] == '\r') bytes.RemoveAt(bytes.Count - 1);
            return Encoding.ASCII.GetString(bytes.ToArray());
        }
    }

    public static class Program
    {
        /// <summary>Port from the first argument, else SERVICE_PORT, else 8765; runs until stdin closes or Ctrl-C.</summary>
        public static int Main(string[] args)
        {
            int port = 8765;
            if (args.Length > 0) port = int.Parse(args[0]);
            else if (int.TryParse(Environment.GetEnvironmentVariable("SERVICE_PORT"), out int envPort)) port = envPort;

            RunningService service = ServiceHost.Start(port);
            Console.WriteLine("service listening on 127.0.0.1:" + service.Port);
            var quit = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; quit.Set(); };
            var stdin = new Thread(() => { while (Console.In.ReadLine() != null) { } quit.Set(); }) { IsBackground = true };
            stdin.Start();
            quit.Wait();
            service.Stop();
            return 0;
        }
    }
}
