/*
 * Connects to a match server over TCP, sends the local party and each turn choice as JSON
 * messages, and hands matches and opponent turns from the server to the game. Constructing the
 * class creates the socket and makes it the shared Instance. Connect then opens the connection
 * and, on success, SendParty starts the receive loop in Get before sending a CONNECT message.
 * SendTurn sends a TURN message through the same socket. All messages are the DataContract classes
 * below, written and read with DataContractJsonSerializer.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using InfiniteCave.GameData;
using System.Threading;
using Microsoft.Xna.Framework;

namespace InfiniteCave
{
    public class MultiplayerConnection
    {
        // The match server: the MATCH_SERVER setting, else this machine.
        private static string serverIp = Environment.GetEnvironmentVariable("MATCH_SERVER") ?? "127.0.0.1";
        /// <summary>
        /// Size of the receive buffer, and so the largest message Get can read in one receive.
        /// </summary>
        private static int MAX_BUFFER_SIZE = 4096;

        public enum MessageType { CONNECT, DISCONNECT, MATCH, TURN }

        /// <summary>
        /// Envelope for messages in both directions. CONNECT fills Party, TURN fills TurnChoice and
        /// MATCH carries Match.
        /// </summary>
        [DataContract]
        public class Message
        {
            [DataMember]
            public Guid Guid { get; set; }
            [DataMember]
            public MessageType MessageType { get; set; }
            [DataMember]
            public Match Match { get; set; }
            [DataMember]
            public Character[] Party { get; set; }
            [DataMember]
            public TurnChoice TurnChoice { get; set; }
        }

        /// <summary>
        /// Sent by the server to start a match. Get passes it whole to StartMultiplayerCombat.
        /// </summary>
        [DataContract]
        public class Match
        {
            [DataMember]
            public int Seed { get; set; }
            [DataMember]
            public bool FirstPlayer { get; set; }
            [DataMember]
            public Character[][] Players { get; set; }

            [DataMember]
            public TurnChoice[] TurnChoices { get; set; }
        }

        /// <summary>
        /// One party member, given by its skill seed, leveling order and equipment asset names, as
        /// filled in by SendParty.
        /// </summary>
        [DataContract]
        public class Character
        {
            [DataMember]
            public int Seed { get; set; }
            [DataMember]
            public int[] LevelingOrder { get; set; }
            [DataMember]
            public string[] EquipmentList { get; set; }
        }

        [DataContract]
        public class TurnChoice
        {
            [DataMember]
            public int SkillChoice { get; set; }

            /// <summary>
            /// Nullable, so a turn can be sent and received without a target.
            /// </summary>
            [DataMember]
            public int? TargetChoice { get; set; }
        }

        /// <summary>
        /// Set by each constructor call, so SendTurn uses the most recently created connection. It
        /// is null until one is created.
        /// </summary>
        private static MultiplayerConnection instance;
        public static MultiplayerConnection Instance { get { return instance; } }

        private Socket _socket;

        public MultiplayerConnection()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            instance = this;
        }

        public void Connect()
        {
            // The server port is fixed at 6374.
            DnsEndPoint dnsEndPoint = new DnsEndPoint(serverIp, 6374);
            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
            socketEventArg.RemoteEndPoint = dnsEndPoint;
            // After connect is finished, sends the party.
            EventHandler<SocketAsyncEventArgs> connected = ((s, e) =>
            {
                if (e.SocketError == SocketError.Success)
                {
                    SendParty();

                }
            });
            socketEventArg.Completed += connected;
            // ConnectAsync returns false when it finished synchronously, and then Completed is not
            // raised, so the handler is called directly. Get uses the same pattern for every
            // receive.
            if (!_socket.ConnectAsync(socketEventArg))
            {
                connected(_socket, socketEventArg);
            }
        }

        public void SendParty()
        {
            string response = "Operation Timeout";
            if (_socket != null)
            {
                SocketAsyncEventArgs completeArgs = new SocketAsyncEventArgs();
                completeArgs.RemoteEndPoint = _socket.RemoteEndPoint;
                completeArgs.UserToken = null;

                completeArgs.Completed += ((s, e) =>
                {
                    response = e.SocketError.ToString();
                });

                // Always sends four members, so Session.Party.Players must hold at least four
                // players.
                Character[] party = new Character[4];
                for (int j = 0; j < 4; j++)
                {
                    Player player = Session.Party.Players[j];

                    string[] equipment = new string[player.EquippedEquipment.Count];
                    for (int i = 0; i < equipment.Length; i++)
                    {
                        equipment[i] = player.EquippedEquipment[i].AssetName;
                    }

                    party[j] = new Character()
                    {
                        Seed = player.SkillSeed,
                        LevelingOrder = player.LevelingOrder.Levels.ToArray(),
                        EquipmentList = equipment
                    };
                }
                // Starts receiving before the CONNECT message goes out, so a receive is already
                // pending when the server replies.
                Get();

                Message msg = new Message()
                {
                    Guid = InfiniteCaveGame.PlayerGuid,
                    MessageType = MultiplayerConnection.MessageType.CONNECT,
                    Party = party
                };

                // The socket carries raw JSON with no length prefix or delimiter, so the receiver
                // needs each message to arrive in one piece.
                MemoryStream memStream = new MemoryStream();
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Message));
                serializer.WriteObject(memStream, msg);
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // the written JSON, so the send is limited to memStream.Length bytes.
                byte[] msgArray = memStream.GetBuffer();
                completeArgs.SetBuffer(msgArray, 0, (int)memStream.Length);
                _socket.SendAsync(completeArgs);
            }
        }

        /// <summary>
        /// Static entry point for the combat code. It needs Instance to have been set by the
        /// constructor.
        /// </summary>
        public static void SendTurn(int skill, int? target)
        {
            instance.SendInstanceMove(skill, target);
        }

        private void SendInstanceMove(int skill, int? target)
        {
            string response = "Operation Timeout";
            if (_socket != null)
            {
                SocketAsyncEventArgs completeArgs = new SocketAsyncEventArgs();
                completeArgs.RemoteEndPoint = _socket.RemoteEndPoint;
                completeArgs.UserToken = null;

                completeArgs.Completed += ((s, e) =>
                {
                    response = e.SocketError.ToString();
                });

                MemoryStream memStream = new MemoryStream();
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Message));

                TurnChoice choice = new TurnChoice();
                choice.SkillChoice = skill;
                choice.TargetChoice = target;
                
                Message message = new Message()
                {
                    Guid = InfiniteCaveGame.PlayerGuid,
                    MessageType = MultiplayerConnection.MessageType.TURN,
                    TurnChoice = choice
                };
                serializer.WriteObject(memStream, message);
                byte[] msgArray = memStream.GetBuffer();
                completeArgs.SetBuffer(msgArray, 0, (int)memStream.Length);
                _socket.SendAsync(completeArgs);
            }
        }

        /// <summary>
        /// Starts a receive loop. Each completed receive must hold exactly one whole JSON Message
        /// of at most 4096 bytes. A message split across receives, or several messages in one
        /// receive, will not deserialize and is passed over.
        /// </summary>
        public void Get()
        {
            SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
            socketEventArg.RemoteEndPoint = _socket.RemoteEndPoint;
            socketEventArg.SetBuffer(new byte[MAX_BUFFER_SIZE], 0, MAX_BUFFER_SIZE);
            // Declared before it is assigned so the lambda can call itself when a receive
            // completes synchronously.
            EventHandler<SocketAsyncEventArgs> received = null;
            received = ((s, e) =>
            {
                // A zero-byte receive means the server closed the connection.
                if (e.SocketError == SocketError.Success && e.BytesTransferred > 0)
                {
                    char[] responseChars = new char[e.BytesTransferred];
                    for (int i = 0; i < e.BytesTransferred; i++)
                    {
                        responseChars[i] = (char)e.Buffer[i];
                    }
                    string responseString = new string(responseChars);

                    MemoryStream messageStream = new MemoryStream();
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Message));
                    // Deserializes straight from the received bytes. Text that fails to parse as a
                    // Message leaves incomingMessage null and is ignored.
                    messageStream.Write(e.Buffer, e.Offset, e.BytesTransferred);
                    messageStream.Position = 0;
                    Message incomingMessage = null;
                    try
                    {
                        incomingMessage = (Message)serializer.ReadObject(messageStream);
                    }
                    catch (SerializationException)
                    {
                    }
                    if (incomingMessage != null)
                    {
                        // Only MATCH and TURN messages are acted on. Other types are read and
                        // dropped.
                        if (incomingMessage.MessageType == MessageType.MATCH)
                        {
                            InfiniteCaveGame.StartMultiplayerCombat(incomingMessage.Match);
                        }
                        else if (incomingMessage.MessageType == MessageType.TURN)
                        {
                            TurnChoice choice = incomingMessage.TurnChoice;
                            if (choice != null)
                                Game.Activity.RunOnUiThread(() => CombatEngine.MultiplayerTurn(choice.SkillChoice, choice.TargetChoice));
                        }
                    }

                    // Reuses the same event args and buffer for the next receive. After any socket
                    // error, or when the server closes the connection, the loop ends, because this
                    // line is reached only on success with data.
                    if (!_socket.ReceiveAsync(socketEventArg)) //Continue receiving 
                    {
                        received(_socket, socketEventArg);
                    }
                }
            });
            socketEventArg.Completed += received;
            // Starts the first receive. Later receives are started from inside the handler.
            if (!_socket.ReceiveAsync(socketEventArg))
            {
                received(_socket, socketEventArg);
            }
            
        }


    }
}
