using System;
using System.IO;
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
    public class MultiplayerTests
    {
        [Fact]
        public void TwoGamesArePairedAndTheirTurnsPassed()
        {
            MatchServer server = new MatchServer(IPAddress.Loopback, 0);
            server.Start();
            using (Socket first = Connect(server.Port))
            using (Socket second = Connect(server.Port))
            {
                // CONNECT from each game with its party.
                Send(first, new MultiplayerConnection.Message { Guid = Guid.NewGuid(), MessageType = MultiplayerConnection.MessageType.CONNECT, Party = Party(1) });
                System.Threading.Thread.Sleep(200);
                Send(second, new MultiplayerConnection.Message { Guid = Guid.NewGuid(), MessageType = MultiplayerConnection.MessageType.CONNECT, Party = Party(2) });

                // MATCH to each, one whole message per receive: one seed, opposite first
                // players, its own party first.
                MultiplayerConnection.Message firstMatch = Receive(first);
                MultiplayerConnection.Message secondMatch = Receive(second);
                Assert.Equal(MultiplayerConnection.MessageType.MATCH, firstMatch.MessageType);
                Assert.Equal(MultiplayerConnection.MessageType.MATCH, secondMatch.MessageType);
                Assert.Equal(firstMatch.Match.Seed, secondMatch.Match.Seed);
                Assert.NotEqual(firstMatch.Match.FirstPlayer, secondMatch.Match.FirstPlayer);
                Assert.Equal(1, firstMatch.Match.Players[0][0].Seed);
                Assert.Equal(2, firstMatch.Match.Players[1][0].Seed);
                Assert.Equal(2, secondMatch.Match.Players[0][0].Seed);
                Assert.Equal(1, secondMatch.Match.Players[1][0].Seed);
                Assert.Equal(4, secondMatch.Match.Players[1].Length);
                Assert.Equal("GearSpaces\\Weapons\\Sword\\1\\7", secondMatch.Match.Players[1][3].EquipmentList[0]);

                // A TURN from one game reaches the other.
                Send(first, new MultiplayerConnection.Message { Guid = Guid.NewGuid(), MessageType = MultiplayerConnection.MessageType.TURN, TurnChoice = new MultiplayerConnection.TurnChoice { SkillChoice = 2, TargetChoice = 3 } });
                MultiplayerConnection.Message turn = Receive(second);
                Assert.Equal(MultiplayerConnection.MessageType.TURN, turn.MessageType);
                Assert.Equal(2, turn.TurnChoice.SkillChoice);
                Assert.Equal(3, turn.TurnChoice.TargetChoice);
            }
        }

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
            socket.ReceiveTimeout = 5000;
            socket.Connect(IPAddress.Loopback, port);
            return socket;
        }

        private static void Send(Socket socket, MultiplayerConnection.Message message)
        {
            MemoryStream stream = new MemoryStream();
            new DataContractJsonSerializer(typeof(MultiplayerConnection.Message)).WriteObject(stream, message);
            socket.Send(stream.ToArray());
        }

        /// <summary>
        /// One receive, read as one message, as MultiplayerConnection.Get reads it.
        /// </summary>
        private static MultiplayerConnection.Message Receive(Socket socket)
        {
            byte[] buffer = new byte[4096];
            int count = socket.Receive(buffer);
            return (MultiplayerConnection.Message)new DataContractJsonSerializer(typeof(MultiplayerConnection.Message)).ReadObject(new MemoryStream(buffer, 0, count));
        }
    }
}
