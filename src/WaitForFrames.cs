using UnityEngine;

/// <summary>
/// Based on Unity's own <see href="https://docs.unity3d.com/ScriptReference/WaitForSeconds.html">WaitForSeconds</see>
/// but this one counts frames passed rather than actual time. Keep in mind that the yield block which utilizes this still
/// runs every game update. So this is useful if you want to make sure a script runs for a stipulated number of "counting" frames.
/// </summary>
/// <seealso href="https://docs.unity3d.com/ScriptReference/WaitForSeconds.html">Unity Docs</seealso>
public class WaitForFrames : CustomYieldInstruction
{
    /// <summary>
    /// Number of frames that have elapsed
    /// </summary>
    private int framesCompleted;

    /// <summary>
    /// Number of frames to wait before this yield block releases
    /// </summary>
    private float frames;

    /// <summary>
    /// A count of zero releases on the first check. A count of 3 keeps waiting for three checks and
    /// releases on the fourth.
    /// </summary>
    public WaitForFrames(int frames)
    {
        // The frame count is stored as a float but compared against an int counter.
        this.frames = frames;
    }

    /// <summary>
    /// Keep running this until we've achieved a total count of the number of frames we need
    /// </summary>
    override public bool keepWaiting => !HasCompletedFrames;

    /// <summary>
    /// Increments using <seealso cref="framesCompleted"/> and returns whether the count has passed the number of frames given.
    /// </summary>
    /// <value><c>true</c> If total frame count has been reached. <c>false</c> If frame count has not been reached yet</value>
    private bool HasCompletedFrames => ++framesCompleted > frames;
}
