/*
 * On each enable, waits enableDelayTime scaled seconds and then invokes the Enable event;
 * disabling the object before then stops the wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class OnEnabled : MonoBehaviour {
    [SerializeField]
    UnityEvent Enable;

    [SerializeField]
    private float enableDelayTime;

    private void OnEnable()
    {
        StartCoroutine("WaitToEnable");
    }

    IEnumerator WaitToEnable()
    {
        yield return new WaitForSeconds(enableDelayTime);
        Enable.Invoke();
    }

}
