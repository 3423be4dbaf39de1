/*
 * Mirrors the server's position to the other peers: the server writes its position every frame,
 * and the other peers overwrite theirs with the synced value.
 */
using Unity.Netcode;
using UnityEngine;

public class PredictedNetworkTransform : NetworkBehaviour
{
    private NetworkVariable<Vector3> pos = new NetworkVariable<Vector3>(writePerm: NetworkVariableWritePermission.Server, readPerm: NetworkVariableReadPermission.Everyone);

    // Update is called once per frame
    void Update()
    {
        if (IsServer)
        {
            pos.Value = transform.position;
        }
        else
        {
            transform.position = pos.Value;
        }
    }
}
