using System;
using UnityEngine;

namespace Mirror
{
    [AddComponentMenu("")]
    public class NetworkManagerScript : NetworkManager
    {
        public Transform start;
        // Run on server when a client adds a player

        // Called on the server when a client adds a new player with NetworkClient.AddPlayer.
        // The default implementation for this function creates a new player object from the playerPrefab.

        public override void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            // Every player spawns at the start transform, which must be assigned or this throws.
            var player = UnityEngine.Object.Instantiate(playerPrefab, start.position, start.rotation);

            // This links the new object to the connection, so that connection owns it and sees it
            // as its local player.
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        // Called on the server when a client disconnects.
        // This is called on the Server when a Client disconnects from the Server. Use an override to decide what should happen when a disconnection is detected.
        public override void OnServerDisconnect(NetworkConnectionToClient conn)
        {
            // The base call removes the disconnected player's objects.
            base.OnServerDisconnect(conn);
        }
    }
}
