using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;

using EvvaFen;
using BriveLorNetworkEngine.NetworkObjects;

namespace BriveLorNetworkEngine
{
    public class Server
    {
        private Socket _listener;
        private int _port;
        private Game _game;
        private int _maxPlayers;
        private string _password;
        private List<ServerTransceiver> _clients;

        public Game Game
        {
            get { return _game; }
        }

        public int Port
        {
            get { return _port; }
        }
        
        /// <summary>
        /// Create a server with a specific game, can chose a port and the maximum amount of
        /// players allowed in the server, as well as a password, for no password we chose
        /// a null string.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="game"></param>
        /// <param name="maxPlayers"></param>
        /// <param name="password"></param>
        public Server(int port, Game game, int maxPlayers, string password)
        {
            _port = port;
            _game = game;
            _maxPlayers = maxPlayers;
            _password = password;

            _clients = new List<ServerTransceiver>();

            _game.OnPlayerJoin += new PlayerJoinedHandler(PlayerJoined);
            _game.OnPlayerLeave += new PlayerLeaveHandler(PlayerLeft);
            _game.OnGameStart += new GameStartHandler(GameStarted);
            _game.OnTilesSend += SendTiles;
            _game.OnPlayerMoveStart += PlayerMoveStart;
            _game.OnPlayerMoveAccepted += PlayerMadeMove;
            _game.OnPlayerMoveDenied += PlayerMoveDenied;
        }

        /// <summary>
        /// Start listening for connections.
        /// </summary>
        /// <returns>True if started lisening correctly, false otherwise.</returns>
        public bool Start()
        {
            try
            {
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Any, _port);

                // Create listener.
                _listener = new Socket(localEndPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                
                _listener.Bind(localEndPoint);
                _listener.Listen(4);

                _listener.BeginAccept(new AsyncCallback(ListenForNewPlayers), null);
                return true;
            }
            catch (Exception)
            {
                if (_listener != null)
                    _listener.Close();
                return false;
            }
        }

        /// <summary>
        /// Stop listening.
        /// </summary>
        public void Stop()
        {
            Broadcast(new ServerClosed());

            lock (_clients)
            {
                var clientCopy = new List<ServerTransceiver>(_clients);
                foreach (var client in clientCopy)
                {
                    client.Disconnect();
                }
            }
            _listener.Close();
        }

        /// <summary>
        /// Called when attempting to get a new client.
        /// </summary>
        /// <param name="result"></param>
        private void ListenForNewPlayers(IAsyncResult result)
        {
            lock (_clients)
            {

                try
                {
                    // Get client.
                    Socket connectedClient = _listener.EndAccept(result);

                    if (_clients.Count < _maxPlayers)
                    {
                        // Set up client.
                        ServerTransceiver client = new ServerTransceiver(this, connectedClient);

                        _clients.Add(client);
                        client.OnDisconnect += ClientDisconnected;
                    }
                    else
                    {
                        //Refue conection
                        connectedClient.Disconnect(true);
                        connectedClient.Close();
                    }

                    _listener.BeginAccept(new AsyncCallback(ListenForNewPlayers), null);
                }
                catch (ObjectDisposedException)
                {
                    // Stop has closed the listener.
                }
                catch (Exception)
                {
                    // Only this client failed to be set up or refused; the next is still accepted.
                    _listener.BeginAccept(new AsyncCallback(ListenForNewPlayers), null);
                }
            }
        }

        /// <summary>
        /// Called when a client disconnects
        /// </summary>
        /// <param name="client"></param>
        private void ClientDisconnected(ServerTransceiver client)
        {
            lock (_clients)
            {

                _game.RemovePlayer(client.Player);
                _clients.Remove(client);
            }
        }

        private void Broadcast(object o)
        {
            lock(_clients)
            {
                var clientCopy = new List<ServerTransceiver>(_clients);

                foreach (var client in clientCopy)
                {
                    lock (client)
                    {
                        client.SendObject(o);
                    }
                }
            }
        }
        
        /// <summary>
        /// Called everytime the tranceiver receives an object.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="o"></param>
        public void HandleObject(ServerTransceiver source, Object o)
        {
            // Test client for joining.
            if (o is ClientJoinGame)
            {
                var joinGameAttempt = o as ClientJoinGame;
                var playerName = joinGameAttempt.Name;
                var newPlayer = new Player(playerName);
                
                if (_game.Players.Contains(newPlayer))
                {
                    playerName = joinGameAttempt.Name + " 2";
                    newPlayer = new Player(playerName);

                    var forceName = new ServerForceName(playerName);
                    lock(source)
                    {
                        source.SendObject(forceName);
                    }
                }

                // Check if player got in.
                if (joinGameAttempt.Password == _password)
                {
                    _game.AddPlayer(newPlayer);
                    // Set up player for this client
                    source.Player = newPlayer;

                    var welcome = new ServerWelcomeClient(_game.Language,
                                                          _game.GameTimeLimit,
                                                          _game.TurnTimeLimit,
                                                          _game.Players);
                    lock (source)
                    {
                        source.SendObject(welcome);
                    }

                    lock(source)
                    {
                        source.SendObject(new ServerTileCount(_game.TileCount));
                    }
                }
                else
                {
                    // A client that is not let in is not kept either, so it hears nothing more.
                    source.Disconnect();
                }
                
            }
            else if (o is ClientDisconnect)
            {
                source.Disconnect();
            }
            else if (o is ClientSendMove)
            {
                var playerMove = o as ClientSendMove;
                // Only a joined client moves, and only for its own player.
                if (source.Player != null && source.Player.Equals(playerMove.PlayerMove.Player))
                    _game.MakeMove(playerMove.PlayerMove);
            }
            else if(o is ClientChat)
            {
                // Likewise only a joined client chats, and only in its own name.
                if (source.Player != null && source.Player.Equals((o as ClientChat).Source))
                    Broadcast(o);
            }
        }
        
        /// <summary>
        /// Called when game detects a new player.
        /// </summary>
        /// <param name="joinedPlayer"></param>
        private void PlayerJoined(Player joinedPlayer)
        {
            var newClientObject = new ServerAddedClient(joinedPlayer);
            
            Broadcast(newClientObject);
        }

        /// <summary>
        /// Called when game detects a player left, this can be caused by a real disconnect
        /// or just connectivity issues.
        /// </summary>
        /// <param name="leftPlayer"></param>
        private void PlayerLeft(Player leftPlayer)
        {
            var removeClientObject = new ServerRemovedClient(leftPlayer);

            Broadcast(removeClientObject);
        }

        /// <summary>
        /// Called when the game starts. Broadcast packet to all clients.
        /// </summary>
        /// <param name="players"></param>
        private void GameStarted(List<Player> players)
        {
            var gameStart = new ServerGameStarted(players);

            Broadcast(gameStart);
        }
        
        /// <summary>
        /// Called when a player needs tiles sent.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="tiles"></param>
        private void SendTiles(Player player, List<Tile> tiles)
        {
            // Broadcast list of tiles added to player.
            var serverTiles = new ServerSendTiles(player, tiles);
            Broadcast(serverTiles);

            var tileCount = new ServerTileCount(_game.TileCount);
            Broadcast(tileCount);
        }

        private void PlayerMoveStart(Player player, int turnTimeLimit)
        {
            var playerStarted = new ServerSendMoveStart(player, turnTimeLimit);
            Broadcast(playerStarted);
        }

        private void PlayerMadeMove(Move playerMove)
        {
            var playerDoMove = new ServerSendMove(playerMove);
            Broadcast(playerDoMove);
        }

        private void PlayerMoveDenied(string reason, Move playerMove)
        {
            var playerMoveDenied = new ServerDeniedMove(reason, playerMove);
            Broadcast(playerMoveDenied);
        }
    }
}
