/*
 * Handles the server side of one client connection. The constructor starts receiving at once, and
 * each received object is passed along with this transceiver to Server.HandleObject. SendObject
 * writes to the client's socket. Player is set by the server only after a successful join and is
 * null before that.
 */
using EvvaFen;
using System;
using System.Net.Sockets;

namespace BriveLorNetworkEngine
{
    public delegate void DisconnectHandler(ServerTransceiver source);
    public class ServerTransceiver : ObjectTransceiver
    {
        private Server _server;
        private Socket _client;
        private Player _player;

        public DisconnectHandler OnDisconnect;

        public Player Player
        {
            get { return _player; }
            set { _player = value; }
        }
        
        public ServerTransceiver(Server server, Socket client)
        {
            _server = server;
            _client = client;

            StartListening(_client);
        }

        /// <summary>
        /// Closes the socket first and then raises OnDisconnect, letting the server remove this
        /// client and its player; an exception from either step is swallowed.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                DisconnectEnd(_client);
                if (OnDisconnect != null)
                    OnDisconnect(this);
            }
            catch (Exception)
            {
            }
        }

        protected override void HandleObject(object o)
        {
            _server.HandleObject(this, o);
        }

        public void SendObject(object o)
        {
            SendObject(_client, o);
        }
    }
}
