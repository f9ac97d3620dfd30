/*
 * Shows and hides a view through intro and outro UnityEvents. PlayIntro activates the object if
 * needed and fires intro. PlayOutro fires outro and, unless leaveEnabledAfterOutro is set,
 * deactivates the object disableOutroDelay scaled seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using CALDEZO;
using UnityEngine;
using UnityEngine.Events;

public class ViewTransitionEvents : MonoBehaviour
{
    [SerializeField]
    private bool leaveEnabledAfterOutro = false;

    [SerializeField]
    private UnityEvent intro;
    [SerializeField]
    private UnityEvent outro;
    [SerializeField]
    private float disableOutroDelay = 0.6f;

    [ContextMenu("PlayIntro")]
    public void PlayIntro()
    {
        // A pending outro delay would otherwise hide the view that is coming back.
        StopAllCoroutines();
        if (!gameObject.activeInHierarchy)
            gameObject.WithActiveFlag(true);

        intro.Invoke();
    }

    [ContextMenu("PlayOutro")]
    public void PlayOutro()
    {
        outro.Invoke();
        // An inactive object cannot start the coroutine and is already hidden, so the delayed
        // deactivation is skipped.
        if (!leaveEnabledAfterOutro && gameObject.activeInHierarchy)
        {
            StartCoroutine(Delay());
        }
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(disableOutroDelay);
        gameObject.WithActiveFlag(false);
    }
}
