/*
 * Holds one player's name, kills, deaths and client id as a value type that Netcode can serialize,
 * such as in network lists or RPCs.
 */
using System;
using Unity.Collections;
using Unity.Netcode;
using Unity.Services.Authentication;
using UnityEngine;

public struct PlayerScore : INetworkSerializable, IEquatable<PlayerScore>
{

    public FixedString128Bytes playerName;
    public int playerKills;
    public int playerDeaths;
    public ulong clientId;

    public void AddKill()
    {
        playerKills++;
    }

    public void AddDeath()
    {
        playerDeaths++;
    }

    public bool Equals(PlayerScore other)
    {
        return true;
    }


    
    /// Required for NetworkList(T) and FixedString usage in all versions; also allows for INetworkSerializable in RPCs.
    public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
    {
        // Reading and writing share this method, so this field order is the wire order and must be
        // the same on both ends.
        serializer.SerializeValue(ref playerDeaths);
        serializer.SerializeValue(ref playerName);
        serializer.SerializeValue(ref playerKills);
        serializer.SerializeValue(ref clientId);
    }
}
