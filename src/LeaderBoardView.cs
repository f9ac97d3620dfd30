/*
 * Holds an inspector-filled list of leaderboard row widgets; Entries returns that same list, so
 * callers fill rows by index and any change to it affects the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;

public class LeaderBoardView : SerializedMonoBehaviour
{
    [SerializeField]
    private List<Entry> entries;

    public List<Entry> Entries { get { return entries; } }

}

/// <summary>
/// Plain class holding one row's name, score and jaws-indicator references, serialized through the
/// Odin-serialized view that holds the list.
/// </summary>
[SerializeField]
public class Entry
{
    [SerializeField]
    private TextMeshProUGUI playerName = default;
    [SerializeField]
    private TextMeshProUGUI playerScore = default;
    [SerializeField]
    private Image jawsIndicator = default;

    public TextMeshProUGUI PlayerName { get { return playerName; } }
    public TextMeshProUGUI PlayerScore { get { return playerScore; } }
    public Image JawsIndicator { get { return jawsIndicator; } }
}
