/*
 * Spawns the level prefab 100 units below origin at a random yaw and sets fog density.
 */
using UnityEngine;

public class InstantiateLevel : MonoBehaviour
{
    public GameObject levelPrefab;
    
    private void Awake()
    {
        Instantiate(levelPrefab, new Vector3(0f, -100, 0), Quaternion.Euler(0, Random.Range(0, 360), 0));

        RenderSettings.fogDensity = 0.005f;
    }
}
