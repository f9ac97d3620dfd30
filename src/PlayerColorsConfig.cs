using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One colour per seat, in seat order; a match needs one for each of its players.
/// </summary>
[CreateAssetMenu(fileName = "PlayerColors", menuName = "Configs/PlayerColors")]
public class PlayerColorsConfig : ScriptableObject
{
    public List<Color> PlayerColors = new List<Color>();
}
