using System.Net;
using System.Runtime.CompilerServices;
using GameServer;

namespace InfiniteCave.Tests
{
    /// <summary>
    /// The stand-in game server (stubs/GameServer), started in the test process on a free loopback
    /// port before any test code runs. The default proxy sends every web request of the game's code
    /// to it, as http_proxy does for the running game, so no test reaches any other address.
    /// </summary>
    internal static class TestGameServer
    {
        public static GameService Service { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            Service = new GameService();
            HttpServer server = new HttpServer(IPAddress.Loopback, 0, Service.Handle);
            server.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        }
    }
}
