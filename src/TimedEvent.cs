/*
 * TriggerTimedEvent waits delay scaled seconds and then invokes Events. Each call starts its own
 * coroutine, so calls made in a row each fire once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TimedEvent : MonoBehaviour {

    [SerializeField]
    UnityEvent Events;

    [SerializeField]
    private float delay;

    public void TriggerTimedEvent()
    {
        StartCoroutine(EventDelay());
    }
	
	IEnumerator EventDelay () 
    {
        yield return new WaitForSeconds(delay);
        if(Events == null)
            yield break;

        Events.Invoke();
	}
}
