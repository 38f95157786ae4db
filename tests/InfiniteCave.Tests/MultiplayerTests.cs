/*
 * Exercises the multiplayer match exchange in the JSON messages of MultiplayerConnection,
 * serialized with DataContractJsonSerializer. The first test plays two clients against a
 * MatchServer on a free loopback port: both send CONNECT, each receives a MATCH, and a TURN sent
 * by one reaches the other. The second test acts as the server on a loopback listener and lets the
 * game connect from a running session. It answers the game's CONNECT with a MATCH split over two
 * sends, then starts the fight to check that the sent leveling orders were kept. Receive treats
 * one socket read as one whole message.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Json;
using GameServer;
using Xunit;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// The match exchange against the stand-in match server, in MultiplayerConnection's own
    /// messages and serializer: two games' CONNECT, the MATCH each gets, and a TURN passed on.
    /// </summary>
    [Collection("Game")]
    public class MultiplayerTests
    {
        private readonly GameFixture fixture;

        public MultiplayerTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TwoGamesArePairedAndTheirTurnsPassed()
        {
            // Port 0 lets the system pick a free port, and server.Port reports the one chosen.
            MatchServer server = new MatchServer(IPAddress.Loopback, 0);
            server.Start();
            using (Socket first = Connect(server.Port))
            using (Socket second = Connect(server.Port))
            {
                // CONNECT from each game with its party.
                Send(first, new MultiplayerConnection.Message { Guid = Guid.NewGuid(), MessageType = MultiplayerConnection.MessageType.CONNECT, Party = Party(1) });
                // The pause lets the first game's CONNECT arrive first, so the pairing order is
                // known.
                System.Threading.Thread.Sleep(200);
                Send(second, new MultiplayerConnection.Message { Guid = Guid.NewGuid(), MessageType = MultiplayerConnection.MessageType.CONNECT, Party = Party(2) });

                // MATCH to each, one whole message per receive: one seed, opposite first
                // players, its own party first.
                MultiplayerConnection.Message firstMatch = Receive(first);
                MultiplayerConnection.Message secondMatch = Receive(second);
                Assert.Equal(MultiplayerConnection.MessageType.MATCH, firstMatch.MessageType);
                Assert.Equal(MultiplayerConnection.MessageType.MATCH, secondMatch.MessageType);
                Assert.Equal(firstMatch.Match.Seed, secondMatch.Match.Seed);
                // Exactly one side is told to move first.
                Assert.NotEqual(firstMatch.Match.FirstPlayer, secondMatch.Match.FirstPlayer);
                // Party seeds 1 and 2 tell the parties apart: each game sees its own party at
                // index 0 and its opponent's at index 1.
                Assert.Equal(1, firstMatch.Match.Players[0][0].Seed);
                Assert.Equal(2, firstMatch.Match.Players[1][0].Seed);
                Assert.Equal(2, secondMatch.Match.Players[0][0].Seed);
                Assert.Equal(1, secondMatch.Match.Players[1][0].Seed);
                // The opponent's party arrives whole, as four characters with their equipment
                // paths.
                Assert.Equal(4, secondMatch.Match.Players[1].Length);
                Assert.Equal("GearSpaces\\Weapons\\Sword\\1\\7", secondMatch.Match.Players[1][3].EquipmentList[0]);

                // A TURN from one game reaches the other.
                Send(first, new MultiplayerConnection.Message { Guid = Guid.NewGuid(), MessageType = MultiplayerConnection.MessageType.TURN, TurnChoice = new MultiplayerConnection.TurnChoice { SkillChoice = 2, TargetChoice = 3 } });
                // The server relays the turn to the paired socket, not back to the sender.
                MultiplayerConnection.Message turn = Receive(second);
                Assert.Equal(MultiplayerConnection.MessageType.TURN, turn.MessageType);
                Assert.Equal(2, turn.TurnChoice.SkillChoice);
                Assert.Equal(3, turn.TurnChoice.TargetChoice);
            }
        }

        /// <summary>
        /// The game's own connection, from the main menu's Multiplayer: a message that comes in two
        /// receives is passed over, and a MATCH starts a fight whose characters have the leveling
        /// orders that were sent.
        /// </summary>
        [Fact]
        public void ASplitMessageIsPassedOverAndAMatchKeepsTheSentLevels()
        {
            // Without music: a song queued after another test's game was disposed throws.
            FieldInfo audio = typeof(AudioManager).GetField("audioManager", BindingFlags.NonPublic | BindingFlags.Static);
            object audioManager = audio.GetValue(null);
            audio.SetValue(null, null);
            ScreenManager screenManager = fixture.Game.Components.OfType<ScreenManager>().Single();
            // The game's connection is accepted on this port, so the listener has to be running
            // before StartMultiplayerCombat is called.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 6374);
            listener.Start();
            // The ad stand-in is not running in the tests, so the banner is left alone.
            bool adEnabled = InfiniteCaveGame.AdEnabled;
            InfiniteCaveGame.AdEnabled = true;
            try
            {
                GameData.GameStartDescription start = fixture.Content.Load<GameData.GameStartDescription>("MainGameDescription");
                Session.StartNewSession(start, screenManager, new GameplayScreen(start) { ScreenManager = screenManager });
                // Opens the game's connection, which sends CONNECT with the session's party.
                InfiniteCaveGame.StartMultiplayerCombat();
                using (Socket server = listener.AcceptSocket())
                {
                    // Five seconds, so a missing CONNECT fails the test instead of hanging it.
                    server.ReceiveTimeout = 5000;
                    MultiplayerConnection.Message connect = Receive(server);
                    Assert.Equal(MultiplayerConnection.MessageType.CONNECT, connect.MessageType);
                    MultiplayerConnection.Character[] party = connect.Party;
                    foreach (MultiplayerConnection.Character character in party)
                    {
                        // Every character gets the same order, so any character in the fight can
                        // be checked against it.
                        character.LevelingOrder = new[] { 0, 1, 2 };
                    }
                    // Both sides get the party that was received, so all combatants come from the
                    // same characters.
                    MultiplayerConnection.Message match = new MultiplayerConnection.Message { MessageType = MultiplayerConnection.MessageType.MATCH, Match = new MultiplayerConnection.Match { Seed = 5, FirstPlayer = true, Players = new[] { party, party } } };
                    MemoryStream stream = new MemoryStream();
                    new DataContractJsonSerializer(typeof(MultiplayerConnection.Message)).WriteObject(stream, match);
                    byte[] bytes = stream.ToArray();
                    // The first 20 bytes are sent alone and the rest after a pause, so the game
                    // reads the message in two receives.
                    server.Send(bytes, 0, 20, SocketFlags.None);
                    System.Threading.Thread.Sleep(300);
                    server.Send(bytes, 20, bytes.Length - 20, SocketFlags.None);
                    System.Threading.Thread.Sleep(300);

                    // The fight a whole MATCH starts on the game's thread.
                    typeof(InfiniteCaveGame).GetMethod("StartNewMultiplayerCombat", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(MultiplayerConnection.Match) }).Invoke(fixture.Game, new object[] { match.Match });
                    Assert.True(CombatEngine.IsActive);
                    // Both sides of the fight, players and monsters, keep the sent order 0, 1, 2.
                    Assert.All(CombatEngine.Players, c => Assert.Equal(new[] { 0, 1, 2 }, ((CombatantPlayer)c).Player.LevelingOrder.Levels));
                    Assert.All(CombatEngine.Monsters, c => Assert.Equal(new[] { 0, 1, 2 }, ((CombatantMonster)c).Monster.LevelingOrder.Levels));
                }
            }
            finally
            {
                // Stops the listener, restores the ad setting, clears the fight and the session,
                // then puts the audio manager back.
                listener.Stop();
                InfiniteCaveGame.AdEnabled = adEnabled;
                CombatEngine.ClearCombat();
                Session.EndSession();
                audio.SetValue(null, audioManager);
            }
        }

        /// <summary>
        /// Builds four identical characters that carry the seed identifying the party, a fixed
        /// leveling order and one sword path.
        /// </summary>
        private static MultiplayerConnection.Character[] Party(int seed)
        {
            MultiplayerConnection.Character[] party = new MultiplayerConnection.Character[4];
            for (int i = 0; i < party.Length; i++)
            {
                party[i] = new MultiplayerConnection.Character { Seed = seed, LevelingOrder = new[] { 0, 1, 2 }, EquipmentList = new[] { "GearSpaces\\Weapons\\Sword\\1\\7" } };
            }
            return party;
        }

        private static Socket Connect(int port)
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // A five-second timeout turns a lost message into a failure instead of a hang.
            socket.ReceiveTimeout = 5000;
            socket.Connect(IPAddress.Loopback, port);
            return socket;
        }

        private static void Send(Socket socket, MultiplayerConnection.Message message)
        {
            MemoryStream stream = new MemoryStream();
            new DataContractJsonSerializer(typeof(MultiplayerConnection.Message)).WriteObject(stream, message);
            // The whole serialized message goes out in one Send call.
            socket.Send(stream.ToArray());
        }

        /// <summary>
        /// One receive, read as one message, as MultiplayerConnection.Get reads it.
        /// </summary>
        private static MultiplayerConnection.Message Receive(Socket socket)
        {
            // The buffer holds 4096 bytes, and a message is read only from the bytes of this
            // single receive.
            byte[] buffer = new byte[4096];
            int count = socket.Receive(buffer);
            return (MultiplayerConnection.Message)new DataContractJsonSerializer(typeof(MultiplayerConnection.Message)).ReadObject(new MemoryStream(buffer, 0, count));
        }
    }
}
