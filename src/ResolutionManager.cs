/*
 * Publishes a serialized camera as the static TargetCamera in Awake and sorts its aspect into
 * three AspectRatio buckets for other code to read. Two static helpers switch to fullscreen at the
 * display's native resolution or at half of it.
 */
using System;
using UnityEngine;

public class ResolutionManager : MonoBehaviour {

    [Serializable]public class AspectForRes
    {
        public AspectRatio aspectRatio;
        public int width;
        public int height;
    }

    /// <summary>
    /// Checks both orientations and needs Awake to have run first. Worked values: 2436/1125 ≈ 2.17
    /// gives _19_5x9; 1920/1080 ≈ 1.78 and portrait 1080/1920 = 0.5625 both give _16x9; 1024/768 ≈
    /// 1.33 gives _4x3.
    /// </summary>
    public static AspectRatio CurrentAspectRatio
    {
        get
        {
            if (TargetCamera.aspect >= 2 || TargetCamera.aspect <= 0.5)
                return AspectRatio._19_5x9;
            if (TargetCamera.aspect >= 1.7 || TargetCamera.aspect <= 0.63)
                return AspectRatio._16x9;
            return AspectRatio._4x3;
        }
    }

    public static float AspectRatioValue
    {
        get { return TargetCamera.aspect; }
    }

    [SerializeField] private AspectForRes[] lowRes;
    [SerializeField] private AspectForRes[] highRes;
    [SerializeField] private Camera targetCamera;
    /// <summary>
    /// Static and assigned from the serialized field in Awake, so the last ResolutionManager to
    /// wake sets the camera.
    /// </summary>
    public static Camera TargetCamera;

    private void Awake()
    {
        TargetCamera = targetCamera;
    }
    
    public static void SetFullRes()
    {
        // The display's own resolution, which SetResolution leaves as it is, so this restores it
        // after SetHalfRes.
        var w = Screen.currentResolution.width;
        var h = Screen.currentResolution.height;
        Screen.SetResolution(w,h, true);
        Debug.Log($"Current Resolution is {Screen.currentResolution}");
    }
    
    public static void SetHalfRes()
    {
        // Halves the display resolution rather than the current window size, so calling this twice
        // still gives half, not a quarter. Integer division drops the odd pixel: 1125 becomes 562.
        var w = Screen.currentResolution.width;
        var h = Screen.currentResolution.height;
        w = w /2;
        h = h / 2;
        Screen.SetResolution(w,h, true);
        Debug.Log($"Current Resolution is {Screen.currentResolution}");
        Debug.Log($"Current Height is {Screen.height} Current Width is {Screen.width}");
    }
}
