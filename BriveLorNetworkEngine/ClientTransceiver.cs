/*
 * Connects to a game server and keeps a local copy of the game in step with it. Connect opens a
 * TCP socket asynchronously. Once connected, the client raises OnConnect, starts the inherited
 * receive loop and sends a join request with the stored name and password. Each received object
 * reaches HandleObject, which builds the Game from the welcome, replays objects that arrived
 * earlier, and then applies player, turn, tile and move updates or passes them to the public
 * handlers. SendMove and SendChat wrap their arguments for the server, and Disconnect tries to
 * notify the server before closing and raising OnDisconnect.
 */
using EvvaFen;
using BriveLorNetworkEngine.NetworkObjects;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System;

namespace BriveLorNetworkEngine
{
    public delegate void GameCreatedHandler(ClientTransceiver source);
    public delegate void ChatReceivedHandler(string message, Player source);
    public delegate void TileCountChangedHandler(int tileCount);
    public delegate void DisconnectedHandler();
    public delegate void ConnectedHandler(ClientTransceiver source);
    public class ClientTransceiver : ObjectTransceiver
    {
        /// <summary>
        /// Name sent in the join request; a ServerForceName replaces it, and it is compared with
        /// each ServerAddedClient's player name to pick out this client's own Player.
        /// </summary>
        private string _name;
        private int _port;
        private string _address;
        private string _password;
        private Socket _server;
        private Game _game;
        /// <summary>
        /// Null until a ServerAddedClient whose player name equals _name is handled while a game
        /// exists; SendChat sends whatever it holds.
        /// </summary>
        private Player _player;
        // Store objects to be decoded after game creation, for game avaliablity.
        private List<object> _objectQue = new List<object>();

        /// <summary>
        /// Raised after the queued objects have been replayed, so Game already reflects them when
        /// handlers read it.
        /// </summary>
        public GameCreatedHandler OnGameCreated;
        public ChatReceivedHandler OnChatReceived;
        public TileCountChangedHandler OnTileCountChanged;
        public DisconnectedHandler OnDisconnect;
        public ConnectedHandler OnConnect;

        public Game Game
        {
            get { return _game; }
        }

        public Player Player
        {
            get { return _player; }
        }

        public ClientTransceiver(string name,string password)
        {
            _name = name;
            _password = password;
        }

        /// <summary>
        /// IPAddress.Parse takes only a literal address, not a host name. A failed connection is
        /// not reported to the caller; it ends in Disconnect inside the callback.
        /// </summary>
        public void Connect(string address, int port)
        {
            _address = address;
            _port = port;

            IPEndPoint remoteEndPoint = new IPEndPoint(IPAddress.Parse(_address), _port);
            _server = new Socket(remoteEndPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            _server.BeginConnect(remoteEndPoint, new AsyncCallback(Connected), null);
        }

        /// <summary>
        /// OnConnect runs before the receive loop starts, so its handlers run before any object
        /// from the server is handled.
        /// </summary>
        private void Connected(IAsyncResult result)
        {
            try
            {
                _server.EndConnect(result);

                if (OnConnect != null)
                    OnConnect(this);

                StartListening(_server);

                var joinGame = new ClientJoinGame(_name, _password);
                SendObject(joinGame);
            }
            catch (SocketException)
            {
                // A failed connect still goes through Disconnect, so OnDisconnect is raised even
                // though no connection was made.
                Disconnect();
            }
        }

        public override void Disconnect()
        {
            // Broadcast disconnect.
            try
            {
                // Any failure here is ignored so that the socket is still closed and OnDisconnect
                // still raised.
                SendObject(new ClientDisconnect());
            }
            catch (Exception)
            {
            }

            // DisconnectEnd waits for the pending send, here the disconnect notice, to finish
            // before shutting the socket down.
            DisconnectEnd(_server);
            if (OnDisconnect != null)
                OnDisconnect();
        }

        private void SendObject(object o)
        {
            SendObject(_server, o);
        }

        /// <summary>
        /// Works in two stages. The first chain handles objects that need no game. The second
        /// applies game objects only once _game exists and otherwise queues them, so an object that
        /// arrives before the welcome is applied right after the Game is built.
        /// </summary>
        protected override void HandleObject(object o)
        {
            if (o is ServerWelcomeClient)
            {
                var welcome = o as ServerWelcomeClient;
                
                // Setup game
                _game = new Game(welcome.Language, welcome.GameTimeLimit, welcome.TurnTimeLimit);
                _game.Players = welcome.Players;

                // Each queued object goes back through HandleObject with _game now set, so it
                // takes the game branch in arrival order; the queue is cleared only after all have
                // run.
                if (_objectQue.Count > 0)
                {
                    foreach (var obj in _objectQue)
                    {
                        HandleObject(obj);
                    }
                    _objectQue.Clear();
                }

                if (OnGameCreated != null)
                    OnGameCreated(this);
            }
            else if (o is ServerClosed)
            {
                Disconnect();
            }
            else if(o is ClientChat)
            {
                var message = o as ClientChat;
                if (OnChatReceived != null)
                    OnChatReceived(message.Message, message.Source);
            }
            else if(o is ServerForceName)
            {
                var nameChange = o as ServerForceName;

                // Only the local name changes; it matters for matching the later ServerAddedClient
                // that carries this client's own player.
                _name = nameChange.NewName;
            }


            // Handle game object.
            if (_game != null)
            {
                if (o is ServerAddedClient)
                {
                    var newClient = o as ServerAddedClient;

                    // Test with name, it should be unique through out the game.
                    if (newClient.Player.Name == _name)
                    {
                        // The client's own player is kept apart and not added to the Game, because
                        // the server adds the player before sending the welcome, so the welcome's
                        // list already holds it.
                        _player = newClient.Player;
                    }
                    else
                    {
                        _game.AddPlayer(newClient.Player);
                    }
                }
                else if (o is ClientChangeName)
                {
                    var changeName = o as ClientChangeName;
                    _game.ChangePlayerName(changeName.OldName, changeName.NewName);
                }
                else if (o is ServerRemovedClient)
                {
                    var removeClient = o as ServerRemovedClient;

                    _game.RemovePlayer(removeClient.Player);
                }
                else if (o is ServerGameStarted)
                {
                    var gameStarted = o as ServerGameStarted;

                    _game.StartGame(gameStarted.Players);
                }
                else if (o is ServerSendTiles)
                {
                    var serverSendTiles = o as ServerSendTiles;

                    _game.AddTilesToPlayer(serverSendTiles.Player, serverSendTiles.Tiles);
                }
                else if(o is ServerSendMoveStart)
                {
                    var serverStartMove = o as ServerSendMoveStart;
                    
                    // Game state is not changed here; the turn start only raises the Game's
                    // handler with the player and time limit.
                    if (_game.OnPlayerMoveStart != null)
                        _game.OnPlayerMoveStart(serverStartMove.Player, serverStartMove.RoundTimeLimit);
                }
                else if (o is ServerSendMove)
                {
                    var serverMove = o as ServerSendMove;

                    _game.MakeMove(serverMove.PlayerMove);
                }
                else if (o is ServerTileCount)
                {
                    var tileCount = o as ServerTileCount;

                    if (OnTileCountChanged != null)
                        OnTileCountChanged(tileCount.TileCount);
                }
                else if (o is ServerDeniedMove)
                {
                    var moveDenied = o as ServerDeniedMove;

                    // Replayed like an accepted move, so this game denies it and passes the turn
                    // as the server's did.
                    _game.MakeMove(moveDenied.Move);
                }
                
            }
            // What is handled above without a game is not kept to be handled again.
            else if (!(o is ServerClosed || o is ClientChat || o is ServerForceName))
            {
                // Objects of any other type, including ones no branch handles, wait here until a
                // welcome arrives.
                _objectQue.Add(o);
            }
        }

        /// <summary>
        /// The server applies the move only if its player equals this client's joined player.
        /// </summary>
        public void SendMove(Move playerMove)
        {
            var clientMove = new ClientSendMove(playerMove);
            SendObject(clientMove);
        }

        public void SendChat(string message)
        {
            // The source is _player, which stays null until this client's own ServerAddedClient is
            // handled; the server rebroadcasts chat only when the source matches the sender's
            // player.
            var chat = new ClientChat(message, _player);
            SendObject(chat);
        }
    }
}
