/*
 * Hands out spawn points in turn: with three points, calls return points 0, 1 and 2, then 0 again.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class Map : MonoBehaviour
{
    public List<Transform> spawnPositions;
    public int currentIndex;

    public Vector3 GetNextSpawnPosition()
    {
        if (currentIndex >= spawnPositions.Count)
        {
            currentIndex = 0;
        }
        Vector3 pos = spawnPositions[currentIndex].position;
        currentIndex++;
        return pos;
    }
}
