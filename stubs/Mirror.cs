// A plain stand-in for the Mirror networking library: only what the scripts, the example and the tests call. There
// is no transport: a [ClientRpc] or [Command] method called here runs in this process, as on a host.
using System;
using System.Linq;
using UnityEngine;

namespace Mirror;

public class ClientRpcAttribute : Attribute { }

public class CommandAttribute : Attribute
{
    public bool requiresAuthority = true;
}

public class NetworkBehaviour : MonoBehaviour
{
    // Set as the object is spawned.
    public bool isServer, isClientOnly, isLocalPlayer;
}

public class NetworkConnectionToClient
{
    public readonly int connectionId;
    // The player this connection owns.
    public GameObject identity;

    public NetworkConnectionToClient(int connectionId) => this.connectionId = connectionId;
}

public static class NetworkServer
{
    // The connection owns the player, which is the local player only on the host's own connection, id 0.
    public static void AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
    {
        conn.identity = player;
        foreach (var behaviour in player.Components.OfType<NetworkBehaviour>()) behaviour.isLocalPlayer = conn.connectionId == 0;
    }
}

public class NetworkManager : MonoBehaviour
{
    public GameObject playerPrefab;

    public virtual void OnServerAddPlayer(NetworkConnectionToClient conn) { }

    // The base call destroys the player of the connection that left.
    public virtual void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        Destroy(conn.identity);
    }
}
