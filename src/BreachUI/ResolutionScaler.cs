/*
 * Sets a RectTransform's x and y scale from an inspector table keyed by aspect ratio. Scale reads
 * the current ratio from ResolutionManager, or uses forcedRatio when forceRatio is set. It then
 * finds the first table entry for that ratio and applies that entry's landscape or portrait scale.
 * It runs once in Start and may be called again; no scale changes while ResolutionManager has no
 * target camera or when the table has no entry for the ratio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BreachUI
{

    /// <summary>
    /// One table row: the ratio it applies to, plus the x/y scale used in landscape and the one
    /// used in portrait.
    /// </summary>
    [Serializable]
    public class ScaleByAspectRatio
    {
        public AspectRatio ratio;
        public Vector2 scale;
        public Vector2 portraitScale;
    }

    public class ResolutionScaler : MonoBehaviour
    {
        [SerializeField]
        private List<ScaleByAspectRatio> scalesByRatio;

        [SerializeField]
        private bool forceRatio;
        [SerializeField]
        private AspectRatio forcedRatio;
        [SerializeField]
        private bool isPortrait;

        private void Start()
        {
            Scale();
        }

        public void Scale()
        {
            if(ResolutionManager.TargetCamera == null)
            {
                Debug.LogWarning("There is no Camera selected.");
                return;
            }

            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            if(rectTransform == null)
                Debug.LogWarning("ResolutionScaler applied to GameObject without a RecTransform component");

            AspectRatio ratio;
            if(forceRatio)
                ratio = forcedRatio;
            else 
                ratio = ResolutionManager.CurrentAspectRatio;

            if(scalesByRatio.Where(a => a.ratio == ratio).ToList().Count > 0)
            {
                Vector2 newScale;
                // When several rows share the ratio, the first in list order wins.
                ScaleByAspectRatio scale = scalesByRatio.Where(a => a.ratio == ratio).FirstOrDefault();
                if(scale != null)
                {
                    if(isPortrait)
                        newScale = scale.portraitScale;
                    else
                        newScale = scale.scale;

                    // Only x and y come from the table; the existing z scale is kept.
                    rectTransform.localScale = new Vector3(newScale.x, newScale.y, rectTransform.localScale.z);               
                }
                else
                {
                    return;
                }
            }

        }

    }
}
