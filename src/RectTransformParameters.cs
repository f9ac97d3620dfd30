/*
 * Serializable snapshot of a RectTransform's position, rotation, scale and layout values. The
 * constructor captures them, and CopyParametersInto writes them back onto any RectTransform, doing
 * nothing for a snapshot that was never captured.
 */
using System;
using UnityEngine;

[Serializable]
public struct RectTransformParameters
{
    /// <summary>
    /// False in a default or never-saved value, and only the constructor sets it to true.
    /// </summary>
    [SerializeField]
    bool isSet;

    [SerializeField]
    private Vector3 position;
    
    [SerializeField]
    private Quaternion rotation;
    
    [SerializeField]
    private Vector3 localScale;

    [SerializeField]
    private Vector2 anchoredPosition;
    
    [SerializeField]
    private Vector2 anchorMax;
    
    [SerializeField]
    private Vector2 anchorMin;
    
    [SerializeField]
    private Vector2 offsetMax;
    
    [SerializeField]
    private Vector2 offsetMin;
    
    [SerializeField]
    private Vector2 pivot;
    
    [SerializeField]
    private Vector2 sizeDelta;

    public RectTransformParameters(RectTransform rectTransform)
    {
        // Position and rotation are read in world space, while scale and the remaining fields are
        // local.
        position = rectTransform.position;
        rotation = rectTransform.rotation;
        localScale = rectTransform.localScale;

        anchoredPosition = rectTransform.anchoredPosition;
        anchorMax = rectTransform.anchorMax;
        anchorMin = rectTransform.anchorMin;
        offsetMax = rectTransform.offsetMax;
        offsetMin = rectTransform.offsetMin;
        pivot = rectTransform.pivot;
        sizeDelta = rectTransform.sizeDelta;

        isSet = true;
    }

    public void CopyParametersInto(RectTransform rectTransform)
    {
        // An orientation whose layout was never saved leaves the target untouched.
        if (!isSet)
        {
            return;
        }
        // Position and rotation are set first in world space; pivot, anchors, offsets and size
        // then overwrite the local layout. The pivot goes first because the offsets are read
        // against it.
        rectTransform.position = position;
        rectTransform.rotation = rotation;
        rectTransform.localScale = localScale;
        
        rectTransform.pivot = pivot;
        rectTransform.anchoredPosition = anchoredPosition;
        rectTransform.anchorMax = anchorMax;
        rectTransform.anchorMin = anchorMin;
        rectTransform.offsetMax = offsetMax;
        rectTransform.offsetMin = offsetMin;
        // These layout properties overlap, so each assignment changes what the earlier ones set;
        // sizeDelta, written last, decides the final size.
        rectTransform.sizeDelta = sizeDelta;
    }
}
