// Part of the stand-in for the game's servers: the addresses of game-service.example that the game
// calls (src/LeaderboardService.cs and src/LittleWatson.cs): the leaderboard's endpoints, posts,
// lists and player reports, and the error reports of crashed games. Each request is logged on
// standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// A player report as the game sends it (LeaderboardService.LeaderboardReport).
    /// </summary>
    public sealed class PlayerReport
    {
        public string Guid { get; set; }

        public int ReportFloor { get; set; }

        public int ReportLevel { get; set; }

        public string ReportName { get; set; }

        public int ReportRank { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// Answers the game's HTTP requests.
    /// </summary>
    public sealed class GameService
    {
        /// <summary>
        /// The game version the leaderboard serves; another version is told it is out of date.
        /// </summary>
        public const string Version = "1.1.3";

        private static readonly string[] gameStates = { "NEW_GAME", "LOAD_GAME", "NEW_FLOOR", "NEW_LEVEL", "SET_NAME", "LEADERBOARD_ENABLED", "LOAD_GAME_UNMATCHED" };

        private readonly string postsFile;
        private readonly object fileGate = new object();

        /// <summary>
        /// Serves the leaderboard; with a posts file, the posts in it are taken first and each
        /// new post is added to it, so the board outlives the server.
        /// </summary>
        public GameService(string postsFile = null)
        {
            this.postsFile = postsFile;
            if (postsFile != null && File.Exists(postsFile))
            {
                foreach (string line in File.ReadAllLines(postsFile))
                {
                    Leaderboard.Submit(Encoding.UTF8.GetBytes(line));
                }
            }
        }

        public Leaderboard Leaderboard { get; } = new Leaderboard();

        /// <summary>
        /// The player reports taken so far.
        /// </summary>
        public List<PlayerReport> Reports { get; } = new List<PlayerReport>();

        /// <summary>
        /// The error reports taken so far (the text of a game's LittleWatson.txt).
        /// </summary>
        public List<string> ErrorReports { get; } = new List<string>();

        /// <summary>
        /// Answers one request by its path.
        /// </summary>
        public HttpResponse Handle(HttpRequest request)
        {
            string path = request.Url.AbsolutePath;
            switch (path)
            {
                case "/leaderboard2/endpoints.html":
                    return Endpoints(request);
                case "/leaderboard2/submit":
                    return Submit(request);
                case "/leaderboard2/list":
                    return List(request);
                case "/leaderboard2/report":
                    return Report(request);
                case "/ErrorReporting/submitError.php":
                    return ErrorReport(request);
                default:
                    Log(request.Method + " " + request.Url + ": not found");
                    return new HttpResponse(404, string.Empty);
            }
        }

        /// <summary>
        /// The game asks where the leaderboard's addresses are; they are given on the host it asked.
        /// </summary>
        private HttpResponse Endpoints(HttpRequest request)
        {
            string root = "http://" + request.Url.Authority + "/leaderboard2/";
            Log("endpoints");
            return Json(new
            {
                Version,
                LeaderboardMessage = (string)null,
                LeaderboardSubmit = root + "submit",
                LeaderboardList = root + "list",
                LeaderboardReport = root + "report"
            });
        }

        private HttpResponse Submit(HttpRequest request)
        {
            LeaderboardPost post = Leaderboard.Submit(request.Body);
            if (post == null)
            {
                Log("post refused: its hash does not match");
                return new HttpResponse(400, string.Empty);
            }

            Log("post " + (post.GameState >= 0 && post.GameState < gameStates.Length ? gameStates[post.GameState] : post.GameState.ToString()) +
                " from \"" + post.Name + "\" (" + post.Guid + "): floor " + post.DeepestFloor + ", level " + post.HighestLevel);
            if (postsFile != null)
            {
                lock (fileGate)
                {
                    File.AppendAllText(postsFile, Encoding.UTF8.GetString(request.Body) + "\n");
                }
            }

            return new HttpResponse(200, string.Empty);
        }

        /// <summary>
        /// A list: its Guid header names the asking player, IsGlobal chooses the list.
        /// </summary>
        private HttpResponse List(HttpRequest request)
        {
            bool isGlobal = string.Equals(request.Header("IsGlobal"), "True", StringComparison.OrdinalIgnoreCase);
            List<LeaderboardRow> rows = Leaderboard.List(request.Header("Guid"), isGlobal);
            Log((isGlobal ? "global" : "local") + " list for " + request.Header("Guid") + ": " + rows.Count + " rows");
            return Json(rows);
        }

        private HttpResponse Report(HttpRequest request)
        {
            PlayerReport report = JsonSerializer.Deserialize<PlayerReport>(request.Body);
            lock (Reports)
            {
                Reports.Add(report);
            }

            Log("player " + report.Guid + " reports \"" + report.ReportName + "\" (rank " + report.ReportRank +
                ", floor " + report.ReportFloor + ", level " + report.ReportLevel + ")");
            return new HttpResponse(200, string.Empty);
        }

        private HttpResponse ErrorReport(HttpRequest request)
        {
            string text = Encoding.UTF8.GetString(request.Body);
            lock (ErrorReports)
            {
                ErrorReports.Add(text);
            }

            Log("error report:\n" + text.TrimEnd());
            return new HttpResponse(200, string.Empty);
        }

        private static HttpResponse Json(object value)
        {
            return new HttpResponse(200, JsonSerializer.Serialize(value));
        }

        private static void Log(string text)
        {
            Console.Out.WriteLine("game server: " + text);
        }
    }
}
