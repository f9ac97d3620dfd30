/*
 * Destroys its GameObject destroyTime seconds after Start; the wait uses scaled time, so it does
 * not end while Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CALDEZO;

public class DestroyTimed : MonoBehaviour
{
    [SerializeField]
    private float destroyTime;

    private void Start()
    {
        StartCoroutine(DestroySelf());
    }

    public IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(destroyTime);
        Destroy(gameObject);
    }
}
