/*
 * Asset whose only data is an integer list, placementPoints, stored by Odin's serializer rather
 * than Unity's.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "MatchPlacements", menuName = "Configs/MatchPlacements")]
public class MatchPlacementsConfig : SerializedScriptableObject
{
    [System.NonSerialized]
    [OdinSerialize]
    public List<int> placementPoints;
}
