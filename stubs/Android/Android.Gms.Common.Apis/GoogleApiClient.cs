// Stand-in for Google Play services' GoogleApiClient: Connect signs a local player in at once and
// reports OnConnected on the game's thread; Disconnect signs out. Nothing goes over the network.
using Android.Content;

namespace Android.Gms.Common.Apis
{
    /// <summary>
    /// A client for the Games API, built by GoogleApiClient.Builder.
    /// </summary>
    public class GoogleApiClient : Java.Lang.Object
    {
        private readonly IConnectionCallbacks connectionCallbacks;

        private GoogleApiClient(IConnectionCallbacks connectionCallbacks, string accountName)
        {
            this.connectionCallbacks = connectionCallbacks;
            AccountName = accountName;
        }

        public bool IsConnected { get; private set; }

        internal string AccountName { get; }

        /// <summary>
        /// Connects and then calls OnConnected(null): later on the game's thread while a game
        /// runs, otherwise at once. Does nothing when already connected.
        /// </summary>
        public void Connect()
        {
            if (IsConnected)
            {
                return;
            }

            IsConnected = true;
            Microsoft.Xna.Framework.GameThread.PostOrRun(delegate
            {
                if (IsConnected && connectionCallbacks != null)
                {
                    connectionCallbacks.OnConnected(null);
                }
            });
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        /// <summary>
        /// Told when the client has connected or lost its connection.
        /// </summary>
        public interface IConnectionCallbacks
        {
            void OnConnected(Android.OS.Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        /// <summary>
        /// Told when a connection attempt fails (never, here).
        /// </summary>
        public interface IOnConnectionFailedListener
        {
            void OnConnectionFailed(ConnectionResult result);
        }

        /// <summary>
        /// Collects the client's settings.
        /// </summary>
        public class Builder : Java.Lang.Object
        {
            private readonly IConnectionCallbacks connectionCallbacks;
            private string accountName;

            public Builder(Context context, IConnectionCallbacks connectedListener, IOnConnectionFailedListener connectionFailedListener)
            {
                connectionCallbacks = connectedListener;
            }

            public Builder AddApi(Api api)
            {
                return this;
            }

            public Builder AddScope(Scope scope)
            {
                return this;
            }

            public Builder SetAccountName(string accountName)
            {
                this.accountName = accountName;
                return this;
            }

            public GoogleApiClient Build()
            {
                return new GoogleApiClient(connectionCallbacks, accountName);
            }
        }
    }
}
