/*
 * Exposes its three serialized Text fields read-only, so other code can fill in a rank, name and
 * score row.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerRankView : MonoBehaviour
{
    [SerializeField]
    Text playerRank;
    [SerializeField]
    Text playerName;
    [SerializeField]
    Text score;

    public Text PlayerRank => playerRank;

    public Text PlayerName => playerName;

    public Text Score => score;
}
