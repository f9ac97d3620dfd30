using UnityEngine;

/// <summary>
/// A stop on the bonus boat's route: a trigger that sends the boat heading for it on to the next node.
/// </summary>
public class WaypointsNode : MonoBehaviour
{
    [SerializeField] private WaypointsNode next;

    private void OnTriggerEnter(Collider other)
    {
        var boat = other.GetComponentInParent<BonusBoatBehavior>();
        if (boat != null && boat.CurrentNode == this)
            boat.CurrentNode = next;
    }
}
