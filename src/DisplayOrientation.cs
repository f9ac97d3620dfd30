/*
 * Classifies the screen shape from its current pixel size each time CurrentDisplayOrientation is
 * read, and the orientation watchers poll it every frame to spot changes.
 */
using UnityEngine;

public static class DisplayOrientation
{

    public enum DisplayOrientations
    {
        Portrait,
        Landscape,
        Square,
        Unknown
    };

    public static DisplayOrientations CurrentDisplayOrientation
    {
        get
        {
            if (Screen.width > Screen.height)
            {
                return DisplayOrientations.Landscape;
            }

            if (Screen.height > Screen.width)
            {
                return DisplayOrientations.Portrait;
            }

            // Equal width and height land here, and Unknown is never returned; it only serves as a
            // starting value elsewhere.
            return DisplayOrientations.Square;
        }
    }
}
