/*
 * Immutable, serializable record of a player renamed from OldName to NewName, which a client
 * applies to its Game through ChangePlayerName once a game exists.
 */
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ClientChangeName
    {
        readonly string _oldName;
        readonly string _newName;

        public string OldName
        {
            get { return _oldName; }
        }

        public string NewName
        {
            get { return _newName; }
        }

        public ClientChangeName(string oldName, string newName)
        {
            _oldName = oldName;
            _newName = newName;
        }
    }
}
