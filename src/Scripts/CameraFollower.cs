/*
 * Moves the camera onto the locally owned tank when any TankPlayer reports a network spawn, then
 * parents the camera to it so it follows without per-frame code.
 */
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
    private void OnEnable()
    {
        TankPlayer.OnNetworkSpawned += PlayerSpawned;
    }

    private void PlayerSpawned(TankPlayer player)
    {
        if (player.IsOwner)
        {
            Follow(player.transform);
        }
    }

    private void Follow(Transform transform)
    {
        this.transform.position = transform.position;
        this.transform.parent = transform;
    }

    private void OnDisable()
    {
        TankPlayer.OnNetworkSpawned -= PlayerSpawned;
    }
}
