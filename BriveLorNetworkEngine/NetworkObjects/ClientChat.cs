/*
 * Serializable chat message with its sending Player; the server rebroadcasts it to every client
 * only when the source matches the sender, and clients raise OnChatReceived.
 */
using EvvaFen;
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ClientChat
    {
        private readonly string _message;
        private readonly Player _source;

        public string Message
        {
            get { return _message; }
        }

        public Player Source
        {
            get { return _source; }
        }

        public ClientChat(string message, Player source)
        {
            _message = message;
            _source = source;
        }
    }
}
