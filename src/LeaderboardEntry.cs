/*
 * Plain record for one leaderboard row. GetLeaderboardAsync fills arrays of it by JSON
 * deserialization, so the property names must match the keys in the server's list response.
 */
namespace InfiniteCave
{
    public class LeaderboardEntry
    {
        public string Name
        {
            get;
            set;
        }

        public bool Paid
        {
            get;
            set;
        }

        public int Rank
        {
            get;
            set;
        }

        public int DeepestFloor
        {
            get;
            set;
        }

        public int HighestLevel
        {
            get;
            set;
        }

        public bool User
        {
            get;
            set;
        }
    }
}
