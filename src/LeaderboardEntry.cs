/*
 * Component for a single leaderboard row that exposes its inspector-assigned widgets through
 * read-only properties; callers write the texts and toggle the indicator, since this class sets
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardEntry : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI playerName;
    [SerializeField]
    private GameObject playerIndicator;
    [SerializeField]
    private TextMeshProUGUI playerScore;
    [SerializeField]
    private TextMeshProUGUI expReward;

    public TextMeshProUGUI PlayerName   { get { return playerName; } }
    public GameObject PlayerIndicator   { get { return playerIndicator; } }
    public TextMeshProUGUI PlayerScore  { get { return playerScore; } }
    public TextMeshProUGUI ExpReward    { get { return expReward; } }

}
