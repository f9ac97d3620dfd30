using System;
using UnityEngine;

/// <summary>
/// Similar to Unity's Built-In <see href="https://docs.unity3d.com/ScriptReference/WaitUntil.html">WaitUntil</see> but you can
/// define a time out in seconds !
/// </summary>
/// <seealso href="https://docs.unity3d.com/ScriptReference/WaitUntil.html">Unity Docs</seealso>
public class WaitUntilWithTimeout : CustomYieldInstruction
{
    /// <summary>
    /// Time elapsed since we started running this.
    /// </summary>
    private float timeElapsed;

    /// <summary>
    /// How long we want to wait for the predicate to return true. Better represented in this unit : secs.
    /// </summary>
    private float timeoutInSecs;

    /// <summary>
    /// Predicate that is checked every game update does.
    /// </summary>
    private Func<bool> predicate;

    /// <summary>
    /// The elapsed time is counted in scaled time, so a timeScale of zero stops the timeout.
    /// </summary>
    public WaitUntilWithTimeout(Func<bool> predicate, float timeoutInSecs)
    {
        this.predicate = predicate;
        this.timeoutInSecs = timeoutInSecs;
    }

    /// <summary>
    /// Keeps waiting while the predicate is false and we haven't timed out.
    /// </summary>
    override public bool keepWaiting => !predicate() && !IsTimedOut;

    /// <summary>
    /// Increments <seealso cref="timeElapsed"/> using deltaTime which is based off
    /// seconds and checks if we've hit our timeout duration.
    /// </summary>
    /// <value><c>true</c> if timed out - <c>false</c> if still counting up.</value>
    private bool IsTimedOut
    {
        get
        {
            // Time is added every time keepWaiting is read. This getter has side effects, so
            // reading it more often counts time faster.
            timeElapsed += Time.deltaTime;
            return timeElapsed >= timeoutInSecs;
        }
    }
}
