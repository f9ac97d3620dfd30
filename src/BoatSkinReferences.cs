/*
 * Holds inspector-set, Odin-serialized references to a boat's body collider, three boat models and
 * its trail.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class BoatSkinReferences : MonoBehaviour
{
    [OdinSerialize]
    public ObservableCollider boatBody;

    [OdinSerialize]
    public GameObject baseBoat;

    [OdinSerialize]
    public GameObject secondBoat;

    [OdinSerialize]
    public GameObject thirdBoat;

    [OdinSerialize]
    public TrailRenderer boatTrail;
}
