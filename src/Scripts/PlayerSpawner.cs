/*
 * On the host, spawns a tank for each connected client when a Netcode scene load completes, and
 * for each client that connects later. Each tank is placed at the Map's next spawn point, owned by
 * its client and destroyed with the scene. It is then told to spawn its bullets.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class PlayerSpawner : NetworkBehaviour
{
    [SerializeField] private NetworkObject player;


    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        // These subscriptions last only while this object is network spawned and are removed in
        // OnNetworkDespawn.
        NetworkManager.Singleton.SceneManager.OnLoadEventCompleted += LoadComplete;
        NetworkManager.Singleton.OnClientConnectedCallback += ClientConnected;
    }

    private void ClientConnected(ulong clientId)
    {
        if (!IsHost) return;

        SpawnPlayerForId(clientId);
    }



    private void LoadComplete(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut)
    {
        SpawnPlayers();
    }

    public void SpawnPlayerss()
    {
        SpawnPlayers();
    }

    public override void OnNetworkDespawn()
    {
        base.OnNetworkDespawn();
        NetworkManager.Singleton.SceneManager.OnLoadEventCompleted -= LoadComplete;
        NetworkManager.Singleton.OnClientConnectedCallback -= ClientConnected;
    }

    private void SpawnPlayers()
    {
        if (!NetworkManager.Singleton.IsHost) return;

        foreach (ulong id in NetworkManager.Singleton.ConnectedClientsIds)
        {
            SpawnPlayerForId(id);
        }
    }

    public void SpawnPlayerForId(ulong id)
    {
        // Expects a Map in the loaded scenes.
        Map map = FindObjectOfType<Map>();
        NetworkObject player = Instantiate(this.player, map.GetNextSpawnPosition(), Quaternion.identity);
        player.SpawnWithOwnership(id, true);

        player.GetComponent<TankPlayer>().SpawnBullets();
    }
}
