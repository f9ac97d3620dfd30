/*
 * Tags a pickup with an id, a score and the spawn weight and window that PickUpContainerConfig
 * reads. Once its Id is set, it registers itself in GameLogic.pickUpsInScene.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class LocationWeight
{
    public int outer;
    public int middle;
    public int inner;
}

public class PickUpID : MonoBehaviour
{
    public string Id { get; set; }
    public AchievementId target;
    public string presetId;
    public int score;
    public int spawnWeight;
    /// <summary>
    /// SelectPickUp reads x as the lowest and y as the highest elapsed time, both inclusive.
    /// </summary>
    public Vector2 spawnWindow;

    public LocationWeight locationWeights;

    private void Awake()
    {
        // Unparenting moves the pickup to the scene root.
        transform.SetParent(null);
        if (presetId.Length > 0)
            Id = presetId;
    }

    public IEnumerator Start()
    {
        // Registration waits until the Id is set, either from presetId or later from outside; the
        // first object with a given Id keeps the entry.
        yield return new WaitUntil(() => Id != null);
        if (!GameLogic.pickUpsInScene.ContainsKey(Id))
            GameLogic.pickUpsInScene.Add(Id, this);
    }
}
