using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The arena's centre: the seats start on a circle around it, one point per seat, seat 0 first.
/// In SharkOnly the host (seat 0) is the shark and starts in the middle.
/// </summary>
public class SpawnCenter : MonoBehaviour
{
    [SerializeField] private float radius = 150f;
    [SerializeField] private int seats = Matchmaking.MaxPlayers;

    public List<Vector3> RadialSpawnLocations(GameMode mode)
    {
        var locations = new List<Vector3>();
        for (int i = 0; i < seats; i++)
        {
            float angle = i * Mathf.PI * 2f / seats;
            locations.Add(transform.position + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * radius);
        }

        if (mode == GameMode.SharkOnly)
            locations[0] = transform.position;

        return locations;
    }
}
