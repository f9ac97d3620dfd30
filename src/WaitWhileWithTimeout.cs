using System;
using UnityEngine;

/// <summary>
/// This is similar to Unity's Built-In <see href="https://docs.unity3d.com/ScriptReference/WaitWhile.html">WaitWhile</see> 
/// but uses a timeout which is good for downloads, errors, propagation failures, etc. It is much more efficient to use this
/// in comparison to endlessly looping which will happen possibly in those awful Exception times :(.
/// </summary>
/// <seealso href="https://docs.unity3d.com/ScriptReference/WaitWhile.html">Unity Doc</seealso>
public class WaitWhileWithTimeout : CustomYieldInstruction
{
    /// <summary>
    /// Time that has passed since we started this.
    /// </summary>
    private float timeElapsed;

    /// <summary>
    /// The maximum duration we should wait before quitting.
    /// </summary>
    private float timeout;

    /// <summary>
    /// This spec is checked every game update. keepWaiting is set to false if this passes or
    /// if we've hit timeout.
    /// </summary>
    private Func<bool> predicate;

    /// <summary>
    /// Releases when the predicate turns false or when the timeout passes, whichever happens first.
    /// </summary>
    public WaitWhileWithTimeout(Func<bool> predicate, float timeout)
    {
        this.predicate = predicate;
        this.timeout = timeout;
    }

    /// <summary>
    /// Here, we check if our predicate still holds and we still haven't timed out. Otherwise
    /// we return false and allow the yield block to free up.
    /// </summary>
    override public bool keepWaiting => predicate() && !IsTimedOut;

    /// <summary>
    /// Increments our elapsed seconds using whatever the game's time last update was. This allows
    /// a clean way to count down to our timeout.
    /// </summary>
    /// <value><c>true</c>if we've timed out - <c>false</c> if we still have time</value>
    private bool IsTimedOut
    {
        get
        {
            // Scaled deltaTime is used, so a paused game never times out.
            timeElapsed += Time.deltaTime;
            return timeElapsed >= timeout;
        }
    }
}
