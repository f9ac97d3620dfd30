/*
 * Supplies Bolt with prefabs from PrefabDatabase, spawns copies with their BoltEntity component
 * switched on, and destroys them outright rather than reusing them.
 */
using UnityEngine;

using Bolt;


public class BoltPrefabPool : IPrefabPool
{
    public GameObject LoadPrefab(PrefabId prefabId)
    {
        return PrefabDatabase.Find(prefabId);
    }

    public GameObject Instantiate(PrefabId prefabId, Vector3 position, Quaternion rotation)
    {
        GameObject obj = GameObject.Instantiate(LoadPrefab(prefabId), position, rotation);
        // This fails if the prefab has no BoltEntity, because GetComponent then returns null.
        obj.GetComponent<BoltEntity>().enabled = true;
        return obj;
    }

    public void Destroy(GameObject gameObject)
    {
        GameObject.Destroy(gameObject);
    }
}
