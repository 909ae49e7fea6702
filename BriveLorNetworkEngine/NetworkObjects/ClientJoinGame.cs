using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ClientJoinGame
    {
        readonly string _name;
        readonly string _password;

        public string Name
        {
            get { return _name; }
        }

        public string Password
        {
            get { return _password; }
        }

        /// <summary>
        /// Create a client join game packet with a name, and an optional password.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        public ClientJoinGame(string name,  string password)
        {
            _name = name;
            _password = password;
        }
    }
}
