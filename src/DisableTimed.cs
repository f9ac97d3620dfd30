/*
 * On each enable, waits disableAfterSeconds of scaled time, then destroys or deactivates the
 * GameObject depending on destroy. Deactivation stops the pending coroutine, so every enable
 * starts a fresh wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CALDEZO;

public class DisableTimed : MonoBehaviour
{
    [SerializeField]
    private float disableAfterSeconds;
    [SerializeField]
    private bool destroy;

    private void OnEnable()
    {
        StartCoroutine(Disable());
    }

    public IEnumerator Disable()
    {
        yield return new WaitForSeconds(disableAfterSeconds);
        if(destroy)
            Destroy(gameObject);
        else
            gameObject.WithActiveFlag(false);
    }
}
