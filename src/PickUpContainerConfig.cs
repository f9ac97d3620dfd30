/*
 * Keeps pickup prefabs keyed by GameObject name and picks one by a weighted random draw among
 * those whose spawn window holds the elapsed time. GeneratePickUpList, run from the inspector
 * button, must build the serialized dictionary before SelectPickUp can use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

public class PickUpContainerConfig : SerializedMonoBehaviour
{
    public List<GameObject> pickUpGameObjs;
    [SerializeField]
    private Dictionary<string, GameObject> pickUps;

    public Dictionary<string, GameObject> PickUps
    {
        get { return pickUps; }
    }

    [Button("Generate Pick Up List")]
    public void GeneratePickUpList()
    {
        pickUps = new Dictionary<string, GameObject>();
        // Dictionary.Add throws on a repeated key, so prefab names must be unique.
        pickUpGameObjs.ForEach(pu => { pickUps.Add(pu.gameObject.name, pu); });
    }

    public string SelectPickUp(int origGameTime, float gameTime)
    {
        var candidatePointPool = 0;
        // Each prefab must carry a PickUpID on itself or on a parent.
        var candidates = pickUps.Values.ToList().Select(v =>
        {
            var p = v.GetComponent<PickUpID>();
            if (p == null)
                p = v.GetComponentInParent<PickUpID>();
            return p;
        }).Where(pu =>
        {
            // With origGameTime 180 and gameTime 150, 30 has elapsed, which fits a window of (20,
            // 60); both ends are inclusive.
            var elapTime = origGameTime - gameTime;
            return elapTime >= pu.spawnWindow.x && elapTime <= pu.spawnWindow.y;
        }).ToList();

        candidates.ForEach(c => { candidatePointPool += c.spawnWeight; });
        // With weights 2 and 3 the pool is 5, and selected falls in 1..5: 1–2 picks the first and
        // 3–5 the second. An empty pool finds no match and returns an empty string.
        var selected = Random.Range(1, candidatePointPool + 1);
        var search = 0;

        var pickUp = candidates.FirstOrDefault(c =>
        {
            search += c.spawnWeight;
            return search >= selected;
        });

        return pickUp != null ? pickUp.gameObject.name : string.Empty;
    }
}
