/*
 * Tells a joining client that its requested name was taken and gives the suffixed name the server
 * assigned instead.
 */
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerForceName
    {
        readonly string _newName;

        public string NewName
        {
            get { return _newName; }
        }

        public ServerForceName(string newName)
        {
            _newName = newName;
        }
    }
}
