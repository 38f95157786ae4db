// Part of the stand-in for the game's servers: the leaderboard data behind game-service.example.
// It takes the posts the game submits (src/LeaderboardService.cs SubmitData), checks each post's
// hash the way the game computes it, and ranks the players from the posts it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// A post as the game sends it (LeaderboardService.LeaderboardPost).
    /// </summary>
    public sealed class LeaderboardPost
    {
        public int DeepestFloor { get; set; }

        public int GameState { get; set; }

        public string Guid { get; set; }

        public int HighestLevel { get; set; }

        public string Name { get; set; }

        public string OS { get; set; }

        public string OriginalGuid { get; set; }

        public string OriginalName { get; set; }

        public bool Paid { get; set; }

        public int TotalSeconds { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// A row of a list as the game reads it (src/LeaderboardEntry.cs).
    /// </summary>
    public sealed class LeaderboardRow
    {
        public string Name { get; set; }

        public bool Paid { get; set; }

        public int Rank { get; set; }

        public int DeepestFloor { get; set; }

        public int HighestLevel { get; set; }

        public bool User { get; set; }
    }

    /// <summary>
    /// The players' standings. A standing belongs to a game's original player (the post's
    /// OriginalGuid, which a list request sends as its Guid header): the name and the paid mark of
    /// its latest post, and the deepest floor and highest level of all its posts. Standings rank
    /// by deepest floor, then highest level; equal ones share a rank.
    /// </summary>
    public sealed class Leaderboard
    {
        /// <summary>
        /// The key the game appends to the post's JSON before hashing (LeaderboardService.SubmitData).
        /// </summary>
        public const string HashKey = "LEADERBOARD_HASH_KEY_PLACEHOLDER";

        /// <summary>
        /// Rows in the global list: the top of the board.
        /// </summary>
        public const int GlobalRows = 100;

        /// <summary>
        /// Rows in the local list above and below the asking player's row.
        /// </summary>
        public const int LocalRowsAround = 10;

        private readonly object gate = new object();
        private readonly Dictionary<string, LeaderboardRow> standings = new Dictionary<string, LeaderboardRow>();
        private readonly List<LeaderboardPost> posts = new List<LeaderboardPost>();

        /// <summary>
        /// The posts taken so far, oldest first.
        /// </summary>
        public List<LeaderboardPost> Posts
        {
            get
            {
                lock (gate)
                {
                    return new List<LeaderboardPost>(posts);
                }
            }
        }

        /// <summary>
        /// Takes a submitted body {"Hash":"…","Post":{…}}: the post counts when Hash is the
        /// lower-case hex SHA-256 of the Post object's bytes exactly as sent followed by the key.
        /// Returns the post, or null when the hash does not match.
        /// </summary>
        public LeaderboardPost Submit(byte[] body)
        {
            // Find the Post object's bytes and the Hash.
            Utf8JsonReader reader = new Utf8JsonReader(body);
            string hash = null;
            byte[] postBytes = null;
            reader.Read();
            while (reader.Read() && reader.TokenType == JsonTokenType.PropertyName)
            {
                string name = reader.GetString();
                reader.Read();
                if (name == "Hash")
                {
                    hash = reader.GetString();
                }
                else if (name == "Post")
                {
                    int start = (int)reader.TokenStartIndex;
                    reader.Skip();
                    postBytes = body[start..(int)reader.BytesConsumed];
                }
                else
                {
                    reader.Skip();
                }
            }

            if (hash == null || postBytes == null || hash != Hash(postBytes))
            {
                return null;
            }

            LeaderboardPost post = JsonSerializer.Deserialize<LeaderboardPost>(postBytes);
            lock (gate)
            {
                posts.Add(post);

                // A new player is placed after the standings already held, so of equal ones the
                // first to get there is listed first.
                string player = post.OriginalGuid ?? post.Guid;
                LeaderboardRow row;
                if (!standings.TryGetValue(player, out row))
                {
                    row = new LeaderboardRow();
                    standings[player] = row;
                }

                row.Name = post.Name;
                row.Paid = post.Paid;
                row.DeepestFloor = Math.Max(row.DeepestFloor, post.DeepestFloor);
                row.HighestLevel = Math.Max(row.HighestLevel, post.HighestLevel);
            }

            return post;
        }

        /// <summary>
        /// The hash the game sends with a post: SHA-256 of the post's JSON and the key, as
        /// lower-case hex.
        /// </summary>
        public static string Hash(byte[] postJson)
        {
            byte[] key = Encoding.UTF8.GetBytes(HashKey);
            return Convert.ToHexStringLower(SHA256.HashData(postJson.Concat(key).ToArray()));
        }

        /// <summary>
        /// The global list (the top rows) or the local one (the rows around the asking player's
        /// own, or the top rows while the player has none); the asking player's row has User set.
        /// </summary>
        public List<LeaderboardRow> List(string askingGuid, bool isGlobal)
        {
            List<LeaderboardRow> ranked = new List<LeaderboardRow>();
            int own = -1;
            lock (gate)
            {
                // Sort by floor, then level; the sort is stable, so arrival order breaks ties.
                List<KeyValuePair<string, LeaderboardRow>> order = standings
                    .OrderByDescending(s => s.Value.DeepestFloor)
                    .ThenByDescending(s => s.Value.HighestLevel)
                    .ToList();
                for (int i = 0; i < order.Count; i++)
                {
                    LeaderboardRow row = order[i].Value;
                    LeaderboardRow previous = i > 0 ? ranked[i - 1] : null;
                    bool tied = previous != null && previous.DeepestFloor == row.DeepestFloor && previous.HighestLevel == row.HighestLevel;
                    bool user = string.Equals(order[i].Key, askingGuid, StringComparison.OrdinalIgnoreCase);
                    if (user)
                    {
                        own = i;
                    }

                    ranked.Add(new LeaderboardRow
                    {
                        Name = row.Name,
                        Paid = row.Paid,
                        Rank = tied ? previous.Rank : i + 1,
                        DeepestFloor = row.DeepestFloor,
                        HighestLevel = row.HighestLevel,
                        User = user
                    });
                }
            }

            if (isGlobal || own < 0)
            {
                return ranked.Take(isGlobal ? GlobalRows : 2 * LocalRowsAround + 1).ToList();
            }

            int first = Math.Max(0, own - LocalRowsAround);
            return ranked.Skip(first).Take(own + LocalRowsAround + 1 - first).ToList();
        }
    }
}
