// Part of the stand-in for the game's servers: the match server MultiplayerConnection talks to over
// TCP (port 6374). It pairs two connecting games, answers each CONNECT with MATCH (the same seed,
// opposite FirstPlayer, both parties: the game's own first) and passes each TURN to the other game.
// Messages are bare JSON objects with no framing, and the client reads one whole message per
// receive and passes over two that arrive in one receive: so each message goes out in one write,
// spaced from the one before, and a connection is never closed by the server.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// The match listener: pairs games and relays their turns.
    /// </summary>
    public sealed class MatchServer
    {
        /// <summary>
        /// The time kept between two messages to the same game.
        /// </summary>
        public static readonly TimeSpan Spacing = TimeSpan.FromMilliseconds(300);

        private readonly TcpListener listener;
        private readonly object gate = new object();
        private readonly Random random = new Random();
        private Client waiting;

        public MatchServer(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
        }

        /// <summary>
        /// The port listened on (the one given, or the one chosen for 0).
        /// </summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Starts listening and accepting games on a background thread.
        /// </summary>
        public void Start()
        {
            listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    Client client = new Client(this, listener.AcceptTcpClient());
                    client.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        /// <summary>
        /// Handles one message from a game: CONNECT pairs it, TURN goes to its opponent.
        /// </summary>
        private void Handle(Client client, string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement root = document.RootElement;
                int type = root.GetProperty("MessageType").GetInt32();
                if (type == 0)
                {
                    // CONNECT: keep the party; pair with the game waiting, or wait.
                    client.Party = root.GetProperty("Party").GetRawText();
                    Log(client, "CONNECT");
                    Client first = null;
                    lock (gate)
                    {
                        if (waiting == null || waiting == client)
                        {
                            waiting = client;
                        }
                        else
                        {
                            first = waiting;
                            waiting = null;
                        }
                    }
                    if (first != null)
                    {
                        int seed = random.Next();
                        first.Opponent = client;
                        client.Opponent = first;
                        first.Send(MatchMessage(seed, true, first.Party, client.Party));
                        client.Send(MatchMessage(seed, false, client.Party, first.Party));
                        Console.Out.WriteLine("match: paired " + first.Name + " and " + client.Name + ", seed " + seed);
                    }
                }
                else if (type == 3)
                {
                    // TURN: the choice as it came, to the opponent.
                    Client opponent = client.Opponent;
                    string choice = root.GetProperty("TurnChoice").GetRawText();
                    Log(client, "TURN " + choice);
                    if (opponent != null)
                    {
                        opponent.Send("{\"MessageType\":3,\"TurnChoice\":" + choice + "}");
                    }
                }
            }
        }

        /// <summary>
        /// A MATCH message: Players[0] is the receiving game's own party, Players[1] its opponent's.
        /// </summary>
        private static string MatchMessage(int seed, bool firstPlayer, string own, string other)
        {
            return "{\"MessageType\":2,\"Match\":{\"Seed\":" + seed + ",\"FirstPlayer\":" + (firstPlayer ? "true" : "false") + ",\"Players\":[" + own + "," + other + "]}}";
        }

        private static void Log(Client client, string text)
        {
            Console.Out.WriteLine("match: " + client.Name + " " + text);
        }

        /// <summary>
        /// One connected game: a reader that splits the stream into JSON objects, and a writer that
        /// sends its queued messages one write each, spaced.
        /// </summary>
        private sealed class Client
        {
            private readonly MatchServer server;
            private readonly TcpClient tcp;
            private readonly NetworkStream stream;
            private readonly BlockingCollection<string> outgoing = new BlockingCollection<string>();

            public Client(MatchServer server, TcpClient tcp)
            {
                this.server = server;
                this.tcp = tcp;
                stream = tcp.GetStream();
                Name = tcp.Client.RemoteEndPoint.ToString();
            }

            public string Name { get; }

            public string Party { get; set; }

            public volatile Client Opponent;

            public void Start()
            {
                Console.Out.WriteLine("match: " + Name + " connected");
                Thread reader = new Thread(Read);
                reader.IsBackground = true;
                reader.Start();
                Thread writer = new Thread(Write);
                writer.IsBackground = true;
                writer.Start();
            }

            public void Send(string json)
            {
                outgoing.Add(json);
            }

            /// <summary>
            /// Reads whole JSON objects by counting braces outside strings, and handles each.
            /// </summary>
            private void Read()
            {
                StringBuilder message = new StringBuilder();
                int depth = 0;
                bool inString = false;
                bool escaped = false;
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                try
                {
                    int read;
                    while ((read = reader.Read()) >= 0)
                    {
                        char c = (char)read;
                        if (depth == 0 && c != '{')
                        {
                            continue;
                        }
                        message.Append(c);
                        if (inString)
                        {
                            if (escaped)
                            {
                                escaped = false;
                            }
                            else if (c == '\\')
                            {
                                escaped = true;
                            }
                            else if (c == '"')
                            {
                                inString = false;
                            }
                        }
                        else if (c == '"')
                        {
                            inString = true;
                        }
                        else if (c == '{')
                        {
                            depth++;
                        }
                        else if (c == '}' && --depth == 0)
                        {
                            string json = message.ToString();
                            message.Clear();
                            try
                            {
                                server.Handle(this, json);
                            }
                            catch (Exception e)
                            {
                                Console.Error.WriteLine("match: " + Name + " bad message: " + e.Message);
                            }
                        }
                    }
                }
                catch (IOException)
                {
                }
                // The game has gone: it is no longer waiting. Its opponent's connection stays open.
                lock (server.gate)
                {
                    if (server.waiting == this)
                    {
                        server.waiting = null;
                    }
                }
                Console.Out.WriteLine("match: " + Name + " disconnected");
            }

            /// <summary>
            /// Sends each queued message in one write, at least Spacing after the one before.
            /// </summary>
            private void Write()
            {
                DateTime last = DateTime.MinValue;
                foreach (string json in outgoing.GetConsumingEnumerable())
                {
                    TimeSpan wait = last + Spacing - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero)
                    {
                        Thread.Sleep(wait);
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(json);
                    try
                    {
                        tcp.Client.Send(bytes);
                    }
                    catch (SocketException)
                    {
                        return;
                    }
                    last = DateTime.UtcNow;
                    Console.Out.WriteLine("match: to " + Name + " " + (json.Length > 120 ? json.Substring(0, 120) + "..." : json));
                }
            }
        }
    }
}
