// Part of the stand-in for the game's servers: the HTTP side of game-service.example. A plain
// HTTP/1.1 listener on a loopback port; the game reaches it through http_proxy, so each request
// names its address in absolute form (GET http://game-service.example/leaderboard2/endpoints.html).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// One request as it arrived: the method, its full address, the headers and the body bytes.
    /// </summary>
    public sealed class HttpRequest
    {
        public string Method { get; set; }

        public Uri Url { get; set; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public byte[] Body { get; set; }

        /// <summary>
        /// A header's value, or null without it.
        /// </summary>
        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>
    /// The answer to a request: a status code and a UTF-8 body.
    /// </summary>
    public sealed class HttpResponse
    {
        public HttpResponse(int status, string body)
        {
            Status = status;
            Body = body ?? string.Empty;
        }

        public int Status { get; }

        public string Body { get; }
    }

    /// <summary>
    /// Accepts connections on one address and answers one request on each, through the handler,
    /// then closes it.
    /// </summary>
    public sealed class HttpServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Func<HttpRequest, HttpResponse> handler;

        public HttpServer(IPAddress address, int port, Func<HttpRequest, HttpResponse> handler)
        {
            listener = new TcpListener(address, port);
            this.handler = handler;
        }

        /// <summary>
        /// The port listened on (the one the system chose when 0 was asked for).
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// Starts listening; requests are answered on the thread pool.
        /// </summary>
        public void Start()
        {
            listener.Start();
            Task.Run(AcceptAsync);
        }

        public void Dispose()
        {
            listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream stream = client.GetStream())
                {
                    HttpRequest request = Read(stream);
                    if (request == null)
                    {
                        return;
                    }

                    HttpResponse response = handler(request);
                    byte[] body = Encoding.UTF8.GetBytes(response.Body);
                    string head = "HTTP/1.1 " + response.Status + " " + (response.Status < 400 ? "OK" : "Error") + "\r\n" +
                        "Content-Type: application/json; charset=utf-8\r\n" +
                        "Content-Length: " + body.Length + "\r\n" +
                        "Connection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(head));
                    stream.Write(body);
                }
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("game server: " + e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>
        /// Reads the request line, the headers and a body of Content-Length bytes; null when the
        /// connection closes first.
        /// </summary>
        private static HttpRequest Read(NetworkStream stream)
        {
            // Read up to the blank line that ends the headers.
            MemoryStream received = new MemoryStream();
            byte[] buffer = new byte[4096];
            int headerEnd = -1;
            while (headerEnd < 0)
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    return null;
                }

                received.Write(buffer, 0, count);
                headerEnd = IndexOfBlankLine(received.GetBuffer(), (int)received.Length);
            }

            byte[] data = received.ToArray();
            string[] lines = Encoding.ASCII.GetString(data, 0, headerEnd).Split("\r\n");
            string[] requestLine = lines[0].Split(' ');
            HttpRequest request = new HttpRequest { Method = requestLine[0] };
            for (int i = 1; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0)
                {
                    request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                }
            }

            // Through a proxy the target is the full address; sent straight here it is a path.
            string target = requestLine[1];
            request.Url = target.StartsWith("/") ? new Uri("http://" + request.Header("Host") + target) : new Uri(target);

            if (string.Equals(request.Header("Expect"), "100-continue", StringComparison.OrdinalIgnoreCase))
            {
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
            }

            // The body: what came with the headers, then the rest.
            int length = int.Parse(request.Header("Content-Length") ?? "0", CultureInfo.InvariantCulture);
            byte[] body = new byte[length];
            int have = Math.Min(length, data.Length - (headerEnd + 4));
            Array.Copy(data, headerEnd + 4, body, 0, have);
            while (have < length)
            {
                int count = stream.Read(body, have, length - have);
                if (count == 0)
                {
                    return null;
                }

                have += count;
            }

            request.Body = body;
            return request;
        }

        private static int IndexOfBlankLine(byte[] data, int length)
        {
            for (int i = 0; i + 3 < length; i++)
            {
                if (data[i] == '\r' && data[i + 1] == '\n' && data[i + 2] == '\r' && data[i + 3] == '\n')
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
