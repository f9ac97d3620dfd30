/*
 * A coroutine that tests reachability by requesting url through the WWW class, then calls Failed
 * or Success.
 */
using System;
using System.Collections;

public static class Utilities
{
    public static IEnumerator CheckConnection(string url, Action Success, Action Failed)
    {
        using var www = new UnityEngine.WWW(url);
        var elapsedTime = 0f;

        while (!www.isDone)
        {
            UnityEngine.Debug.Log("Loading...");
            elapsedTime += UnityEngine.Time.deltaTime;
            // It gives up only after 10 seconds of scaled frame time with progress still at or
            // below half, so a slow download that is past halfway keeps waiting.
            if (elapsedTime >= 10f && www.progress <= .5)
                break;
            yield return null;
        }

        UnityEngine.Debug.Log("Finished trying to load");
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            UnityEngine.Debug.LogError($"No Internet Connection");
            Failed?.Invoke();
            yield break;
        }

        Success?.Invoke();
    }
}
