/*
 * Controls Time.timeScale. Besides an instant stop and an instant reset, SlowDownToStop lowers the
 * scale in steps down to slowdownPercent. It then holds for timePause seconds or until the screen
 * is touched, invokes ReturnTimeToNormal, and raises the scale in steps back to 1. Its timed waits
 * use real time, since scaled waits would stretch as the scale drops.
 */
using System.Collections;
using UnityEngine;

public class TimeManagement : MonoBehaviour
{
    [Range(0, 1)]
    [SerializeField]
    private float slowdownPercent;
    [Range(0, 1)]
    [SerializeField]
    private float reductionTimeSpeed;
    [Range(0, 1)]
    [SerializeField]
    private float reductionPercent;
    [Range(0, 1)]
    [SerializeField]
    private float recoveryTimeSpeed;
    [Range(0, 1)]
    [SerializeField]
    private float recoveryPercent;
    [SerializeField]
    private float timePause;

    [SerializeField]
    private bool waitForScreenTap;

    [SerializeField]
    UnityEngine.Events.UnityEvent ReturnTimeToNormal;

    public void SlowDownToStopTime()
    {
        StartCoroutine("SlowDownToStop");
    }

    public void Stoptime()
    {
        Time.timeScale = 0;
    }

    public void NormalTime()
    {
        Time.timeScale = 1;
    }

    IEnumerator SlowDownToStop()
    {
        float time = Time.timeScale;

        while (Time.timeScale > slowdownPercent)
        {
            yield return new WaitForSecondsRealtime(reductionTimeSpeed);
            // time is never clamped itself, and the recovery loop reuses it. With reductionPercent
            // 0.3 and slowdownPercent 0.2, time goes 0.7, 0.4, 0.1, and the scale is clamped at
            // 0.2 on the last step. Recovery at 0.3 then gives 0.4, 0.7, 1.0.
            Time.timeScale = Mathf.Clamp(time -= reductionPercent, slowdownPercent, 1);
        }

        if (waitForScreenTap == false)
        {
            yield return new WaitForSecondsRealtime(timePause);
        }
        else
        {
            Debug.Log("Using MOBILE");
            yield return new WaitWhile(() => Input.touchCount <= 0);
        }
        
        if(ReturnTimeToNormal == null)
            yield break;

        ReturnTimeToNormal.Invoke();

        while (Time.timeScale < 1)
        {
            yield return new WaitForSecondsRealtime(recoveryTimeSpeed);
            Time.timeScale = Mathf.Clamp(time += recoveryPercent, slowdownPercent, 1);
        }

    }

    IEnumerator WaitForPlayerInput()
    {
        yield return new WaitWhile(() => Input.touchCount <= 0); 
    }

    public void TurnOff()
    {
        slowdownPercent = 0;
        reductionTimeSpeed = 0;
        reductionPercent = 0;
        recoveryTimeSpeed = 0;
        recoveryPercent = 0;
        timePause = 0;
    }
}
