/*
 * Empty serializable notice; on receipt the server disconnects the sending client.
 */
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ClientDisconnect
    {
        public ClientDisconnect() { }
    }
}
