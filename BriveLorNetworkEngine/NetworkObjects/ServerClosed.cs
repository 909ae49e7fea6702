/*
 * Empty serializable notice broadcast when the server stops; clients disconnect on receipt.
 */
using System;

namespace BriveLorNetworkEngine.NetworkObjects
{
    [Serializable]
    class ServerClosed
    {
    }
}
