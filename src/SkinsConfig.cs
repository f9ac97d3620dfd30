/*
 * Asset holding the skin catalogue: Odin-serialized dictionaries map each BoatSkinType to a
 * display name, boat prefab and shipwreck prefab, and each SharkSkinType to a display name and
 * shark prefab.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;


[CreateAssetMenu(fileName = "Skins", menuName = "Configs/SkinsConfig")]
public class SkinsConfig : SerializedScriptableObject
{
    [OdinSerialize]
    public Dictionary<BoatSkinType, BoatSkin> boatSkins;

    [OdinSerialize]
    public Dictionary<SharkSkinType, SharkSkin> sharkSkins;

    public class BoatSkin
    {
        [OdinSerialize]
        public string displayName;
        [OdinSerialize]
        public GameObject boatsPrefab;
        [OdinSerialize]
        public GameObject shipWreck;

    }

    public class SharkSkin
    {
        [OdinSerialize]
        public string displayName;
        [OdinSerialize]
        public GameObject sharkPrefab;
    }

    /// <summary>
    /// NonSerialized keeps Unity's serializer off this field, so only Odin stores it.
    /// </summary>
    [OdinSerialize]
    [System.NonSerialized]
    public GameObject androidPrefab;

    [OdinSerialize]
    [System.NonSerialized]
    public GameObject macPrefab;
}
