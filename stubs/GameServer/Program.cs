// Stand-in for the game's servers. It serves game-service.example (the leaderboard and the error
// reports, GameService) over HTTP on a loopback port: run the game with
// http_proxy=http://127.0.0.1:<port> and every request the game makes reaches it. It also serves
// the match server (MatchServer) on 127.0.0.1:6374, where the game's setting points
// MultiplayerConnection. Each server the game talks to is one listener started here.
//
//     dotnet run --project stubs/GameServer -- [--port 8089] [--posts FILE] [--match-port 6374]
using System;
using System.Net;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Starts the listeners and serves until the process is stopped.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8089;
            int matchPort = 6374;
            string postsFile = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--match-port")
                {
                    matchPort = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--posts")
                {
                    postsFile = args[i + 1];
                }
            }

            // game-service.example: the leaderboard and the error reports, over HTTP.
            GameService service = new GameService(postsFile);
            HttpServer http = new HttpServer(IPAddress.Loopback, port, service.Handle);
            http.Start();
            Console.Out.WriteLine("game server: game-service.example on 127.0.0.1:" + http.Port + " (use http_proxy=http://127.0.0.1:" + http.Port + ")");

            // The match server: pairs two games and relays their turns, over TCP.
            MatchServer match = new MatchServer(IPAddress.Loopback, matchPort);
            match.Start();
            Console.Out.WriteLine("game server: match server on 127.0.0.1:" + match.Port);

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
