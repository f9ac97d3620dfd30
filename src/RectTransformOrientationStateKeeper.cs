/*
 * Keeps two saved layouts of its RectTransform, one for portrait and one for landscape, and
 * applies the matching one whenever the screen orientation changes. Layouts are captured with the
 * two inspector buttons, and Update polls DisplayOrientation every frame, also in edit mode.
 */
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class RectTransformOrientationStateKeeper : MonoBehaviour
{

    private RectTransform rectTransform;
    
    [SerializeField]
    private RectTransformParameters portraitParameters;
    
    [SerializeField]
    private RectTransformParameters landscapeParameters;

    private DisplayOrientation.DisplayOrientations lastDeviceOrientation =
        DisplayOrientation.DisplayOrientations.Unknown;
    
    // Use this for initialization
    private void Start ()
	{
	    rectTransform = GetComponent<RectTransform>();
	    // Records the orientation without applying a layout, so saved parameters are only applied
	    // after the first change.
	    lastDeviceOrientation = DisplayOrientation.CurrentDisplayOrientation;
    }
	
	// Update is called once per frame
	private void Update () {
	    if (DisplayOrientation.CurrentDisplayOrientation == lastDeviceOrientation)
	    {
	        return;
	    }

	    lastDeviceOrientation = DisplayOrientation.CurrentDisplayOrientation;
        
        // Square has no case, so the layout stays as it was, though the new orientation is still
        // recorded.
        switch (lastDeviceOrientation)
        {
            case DisplayOrientation.DisplayOrientations.Landscape:
                landscapeParameters.CopyParametersInto(rectTransform);
                break;
            case DisplayOrientation.DisplayOrientations.Portrait:
                portraitParameters.CopyParametersInto(rectTransform);
                break;
        }
    }


    [Button("Save Portrait Parameters")]
    [UsedImplicitly]
    private void SavePortraitParameters()
    {

        // Fetched here instead of relying on Start, so the button also works before Start has run.
        rectTransform = GetComponent<RectTransform>();

        portraitParameters = new RectTransformParameters(rectTransform);
    }
    
    [Button("Save Landscape Parameters")]
    [UsedImplicitly]
    private void SaveLandscapeParameters()
    {
        rectTransform = GetComponent<RectTransform>();

        landscapeParameters = new RectTransformParameters(rectTransform);
    }

}
