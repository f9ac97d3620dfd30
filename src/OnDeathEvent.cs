/*
 * Spawns a death effect at this object's position and rotation when something enters its trigger.
 * A shark player gets the shark effect and a non-shark player that isn't disabled gets the boat
 * effect. Radar colliders and colliders without a player get none.
 */
using UnityEngine;

public class OnDeathEvent : MonoBehaviour
{

    public GameObject sharkDeathVFX;
    public GameObject boatDeathVFX;

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Radar>())
            return;

        // The lookup through parents also catches colliders on a player's child objects.
        PlayerBehavior otherPlayer = other.GetComponentInParent<PlayerBehavior>();

        if (otherPlayer != null && otherPlayer.state.PlayerInfo.IsShark)
        {
            if (sharkDeathVFX != null)
                Instantiate(sharkDeathVFX, transform.position, transform.rotation);
        }
        else if (otherPlayer != null && !otherPlayer.state.PlayerInfo.IsDisabled)
        {
            if (boatDeathVFX != null)
                Instantiate(boatDeathVFX, transform.position, transform.rotation);
        }
    }
}
