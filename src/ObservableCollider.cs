/*
 * Forwards Unity's trigger and collision enter and exit messages to assignable delegates, so other
 * code can react without a MonoBehaviour of its own. A message with no delegate assigned is
 * dropped.
 */
using System;
using UnityEngine;

public class ObservableCollider : MonoBehaviour
{
    /// <summary>
    /// GetComponent runs on every read, so the getter returns the first Collider, or null if there
    /// is none.
    /// </summary>
    public Collider ObsCollider { get { return GetComponent<Collider>(); } }

    public Action<Collider> OnTrigEnter;
    public Action<Collider> OnTrigExit;
    public Action<Collision> OnColEnter;
    public Action<Collision> OnColExit;

    void OnTriggerEnter(Collider other)
    {
        if (OnTrigEnter == null)
            return;
        OnTrigEnter(other);
    }

    void OnTriggerExit(Collider other)
    {
        if (OnTrigExit == null)
            return;
        OnTrigExit(other);
    }

    void OnCollisionEnter(Collision other)
    {
        if (OnColEnter == null)
            return;
        OnColEnter(other);
    }

    void OnCollisionExit(Collision other)
    {
        if (OnColExit == null)
            return;
        OnColExit(other);
    }

    /// <summary>
    /// Clearing the delegates drops references to subscribers once this object is gone.
    /// </summary>
    void OnDestroy()
    {
        OnTrigEnter = null;
        OnTrigExit = null;
        OnColEnter = null;
        OnColExit = null;
    }
}
