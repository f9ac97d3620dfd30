using UnityEngine;

/// <summary>
/// Marks the match HUD's skill button that MatchUI exposes; the button's own onClick does the work.
/// </summary>
public class ActionButton : MonoBehaviour
{
}
