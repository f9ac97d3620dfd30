/*
 * Fires the Disabled UnityEvent whenever this component gets disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnDisabled : MonoBehaviour {

    [SerializeField]
    UnityEvent Disabled;

    private void OnDisable()
    {
        Disabled.Invoke();
    }

}
