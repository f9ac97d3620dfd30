/*
 * Switches between paired portrait and landscape versions of UI objects. Start shows the version
 * for the current orientation. Update also runs in edit mode; it polls DisplayOrientation and
 * re-applies the pairs only when the orientation changes.
 */
using System;
using JetBrains.Annotations;
using CALDEZO;
using UnityEngine;

[ExecuteInEditMode]
public class UIElementOrientationToggler : MonoBehaviour
{
    private DisplayOrientation.DisplayOrientations lastDeviceOrientation;
    
    [Serializable]
    public struct UIElementCouple
    {
        [SerializeField]
        [NotNull]
        public GameObject portraitElement;
        
        [SerializeField]
        [NotNull]
        public GameObject landscapeElement;

        /// <summary>
        /// For Landscape or Portrait exactly one object of the pair is left active, while Square
        /// and Unknown leave both as they were.
        /// </summary>
        public void ChangeOrientation(DisplayOrientation.DisplayOrientations orientation)
        {
            switch (orientation)
            {
                case DisplayOrientation.DisplayOrientations.Landscape:
                    landscapeElement.WithActiveFlag(true);
                    portraitElement.WithActiveFlag(false);
                    break;
                case DisplayOrientation.DisplayOrientations.Portrait:
                    landscapeElement.WithActiveFlag(false);
                    portraitElement.WithActiveFlag(true);
                    break;
            }
        }
    }
    
    public UIElementCouple[] elementCouples;
    
    void Start () {
        lastDeviceOrientation = DisplayOrientation.CurrentDisplayOrientation;
        // Applied at once, so the right version shows from the start and not only after a change.
        ActivateOrientationElements(lastDeviceOrientation);
    }
	
    void Update () {
        if (DisplayOrientation.CurrentDisplayOrientation == lastDeviceOrientation)
        {
            return;
        }

        lastDeviceOrientation = DisplayOrientation.CurrentDisplayOrientation;

        ActivateOrientationElements(lastDeviceOrientation);
    }

    private void ActivateOrientationElements(DisplayOrientation.DisplayOrientations newOrientation)
    {
        // An unassigned array leaves nothing to toggle.
        if (elementCouples == null)
        {
            return;
        }
        
        foreach (var elementCouple in elementCouples)
        {
            elementCouple.ChangeOrientation(newOrientation);
        }
    }
}
