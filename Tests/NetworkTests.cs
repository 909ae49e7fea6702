/*
 * Tests the client and server transports over loopback TCP. FreePort lets the OS pick an unused
 * port, and WaitFor polls a condition every 20 ms and fails after 10 seconds, quoting the shared
 * log. Two tests put a raw server socket against a ClientTransceiver to check framing: each
 * message is a 4-byte length in network byte order followed by the BinaryFormatter bytes, as Frame
 * builds them. The third runs a real Server with joined clients and a stranger socket through
 * joining, a wrong password, chat, a move and leaving. Event handlers run on other threads, so
 * every log list is written and read under a lock on that list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using BriveLorNetworkEngine;
using BriveLorNetworkEngine.NetworkObjects;
using EvvaFen;
using Xunit;

namespace BriveLor.Tests
{
    public class NetworkTests
    {
        internal static int FreePort()
        {
            // Binding to port 0 makes the OS choose the port; the listener is stopped so a Server
            // can bind the same number.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static void WaitFor(Func<bool> condition, IEnumerable<string> log = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds >= 10000)
                {
                    // Locks the log so that joining it into the failure message cannot overlap a
                    // handler adding to it; with no log a new empty array is locked.
                    lock (log ?? new string[0])
                    {
                        Assert.Fail("timed out" + (log == null ? "" : ": " + string.Join("; ", log)));
                    }
                }
                Thread.Sleep(20);
            }
        }

        private static ClientTransceiver Join(string name, string password, int port, List<string> log, string label)
        {
            ClientTransceiver client = new ClientTransceiver(name, password);
            // Handlers are attached before Connect, so that no event caused by joining is missed.
            client.OnChatReceived += (message, source) => { lock (log) log.Add(label + " heard " + source.Name + ": " + message); };
            client.OnDisconnect += () => { lock (log) log.Add(label + " disconnected"); };
            // The game's own events can only be hooked once the client has created its game.
            client.OnGameCreated += c =>
            {
                c.Game.OnTilesReceived += (player, tiles) => { lock (log) log.Add(label + " saw " + player.Name + " get " + tiles.Count); };
                c.Game.OnPlayerMoveStart += (player, limit) => { lock (log) log.Add(label + " saw turn of " + player.Name); };
            };
            client.Connect("127.0.0.1", port);
            return client;
        }

        /// <summary>An object as it crosses the network: its length, then its serialized bytes</summary>
        private static byte[] Frame(object o)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, o);
            // The length counts only the serialized bytes, not the 4-byte prefix.
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)stream.Length)).Concat(stream.ToArray()).ToArray();
        }

        [Fact]
        public void NothingThatArrivesWithTheServersClosingNoticeIsHandledAfterIt()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var log = new List<string>();
            ClientTransceiver client = new ClientTransceiver("Ann", null);
            client.OnDisconnect += () => { lock (log) log.Add("disconnected"); };
            client.OnChatReceived += (message, source) => { lock (log) log.Add("heard " + message); };
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using (Socket server = listener.AcceptSocket())
            {
                // Both frames go in one send, so the chat reaches the client in the same read as
                // the closing notice.
                server.Send(Frame(new ServerClosed()).Concat(Frame(new ClientChat("too late", null))).ToArray());
                WaitFor(() => { lock (log) return log.Contains("disconnected"); }, log);
                // Leaves time for a late chat to be handled, so the assert below would catch it.
                Thread.Sleep(200);
            }
            listener.Stop();
            Assert.Equal(new[] { "disconnected" }, log);
        }

        [Fact]
        public void ASizeSplitOverTwoReadsIsReadWholeAndANegativeOneEndsTheConnection()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var log = new List<string>();
            ClientTransceiver client = new ClientTransceiver("Ann", null);
            client.OnChatReceived += (message, source) => { lock (log) log.Add(message); };
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using (Socket server = listener.AcceptSocket())
            {
                byte[] second = Frame(new ClientChat("two", null));
                byte[] third = Frame(new ClientChat("three", null));
                // The first frame whole, plus only 2 of the second frame's 4 length bytes, so that
                // length is split across two reads.
                server.Send(Frame(new ClientChat("one", null)).Concat(second.Take(2)).ToArray());
                Thread.Sleep(200);
                // The rest of the second frame, plus the third frame's 4 length bytes without its
                // body.
                server.Send(second.Skip(2).Concat(third.Take(4)).ToArray());
                Thread.Sleep(200);
                server.Send(third.Skip(4).ToArray());
                WaitFor(() => { lock (log) return log.Count == 3; }, log);

                // A length of -1 is all one-bits in either byte order, so the missing conversion
                // to network order does not change it.
                server.Send(BitConverter.GetBytes(-1).Concat(new byte[8]).ToArray());
                server.ReceiveTimeout = 10000;
                // Reads until the client closes its end, where Receive returns 0; the 10 second
                // timeout makes it throw instead of waiting forever.
                while (server.Receive(new byte[1024]) > 0)
                {
                }
            }
            listener.Stop();
            Assert.Equal(new[] { "one", "two", "three" }, log);
        }

        [Fact]
        public void ClientsJoinChatPlayAndLeaveThroughTheServer()
        {
            int port = FreePort();
            // Only clients giving "pw" are accepted, as the wrong-password join below checks.
            Server server = new Server(port, new Game("en", 0, 0), 4, "pw");
            Assert.True(server.Start());
            var log = new List<string>();
            Func<string, bool> logged = line => { lock (log) return log.Contains(line); };

            ClientTransceiver ann = Join("Ann", "pw", port, log, "Ann");
            WaitFor(() => ann.Player != null, log);
            // A second client asking for a name already taken is given "Ann 2", as asserted next.
            ClientTransceiver other = Join("Ann", "pw", port, log, "Ann 2");
            WaitFor(() => other.Player != null && ann.Game.Players.Count == 2, log);
            Assert.Equal("Ann 2", other.Player.Name);
            Assert.Equal(new[] { "Ann", "Ann 2" }, other.Game.Players.Select(p => p.Name));

            ClientTransceiver intruder = Join("Eve", "wrong", port, log, "Eve");
            // A wrong password ends the connection before any game reaches the client, and the
            // server still lists two players.
            WaitFor(() => logged("Eve disconnected"), log);
            Assert.Null(intruder.Game);
            Assert.Equal(2, server.Game.Players.Count);

            other.SendChat("hello");
            // The sender hears its own chat too.
            WaitFor(() => logged("Ann heard Ann 2: hello") && logged("Ann 2 heard Ann 2: hello"), log);

            server.Game.StartGame(null);
            string first = server.Game.Players[0].Name;
            foreach (string watcher in new[] { "Ann", "Ann 2" })
            {
                // Each client has to see both racks of 7 and the start of the first turn before
                // play.
                WaitFor(() => logged(watcher + " saw Ann get 7") && logged(watcher + " saw Ann 2 get 7") && logged(watcher + " saw turn of " + first), log);
            }

            // A connection that never joined is heard neither in chat nor in moves, whoever it names.
            using (Socket stranger = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                stranger.Connect(IPAddress.Loopback, port);
                // A chat claiming to be Ann and a pass in the first player's name, then a
                // disconnect, all from a socket that never joined.
                stranger.Send(Frame(new ClientChat("not me", ann.Player)).Concat(Frame(new ClientSendMove(new PassMove(ann.Game.GetPlayerFromName(first)))))
                    .Concat(Frame(new ClientDisconnect())).ToArray());
                // Reads until the server closes the stranger's connection.
                while (stranger.Receive(new byte[1024]) > 0)
                {
                }
            }

            // Whichever client holds the first turn makes the move.
            ClientTransceiver mover = ann.Player.Name == first ? ann : other;
            mover.SendMove(EngineTests.Word(mover.Player, mover.Game.Board, 7, 7, true, "CAT", 3, 1, 1));
            // CAT on the centre scores 10, and both clients' copies of the game have to show it.
            WaitFor(() => new[] { ann, other }.All(c => c.Game.GetPlayerFromName(first).Score == 10), log);
            Assert.Equal("C", ann.Game.Board.GetCellAt(7, 7).Tile.Letter);
            Assert.Equal("T", other.Game.Board.GetCellAt(9, 7).Tile.Letter);
            lock (log) Assert.DoesNotContain(log, line => line.EndsWith(": not me"));

            other.Disconnect();
            // The leaving player has to be dropped from the other client's game and from the
            // server's.
            WaitFor(() => ann.Game.Players.Count == 1 && server.Game.Players.Count == 1, log);

            server.Stop();
            WaitFor(() => logged("Ann disconnected"), log);
        }
    }
}
