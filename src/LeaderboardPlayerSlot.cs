/*
 * Holds the rank, name and score Text fields of one ordinary leaderboard row, exposed read-only so
 * LeaderboardView can fill them in.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerSlot : MonoBehaviour
{
	[SerializeField]
	private Text playerRank;
	[SerializeField]
	private Text playerName;
	[SerializeField]
	private Text score;

	public Text PlayerRank {
		get {
			return playerRank;
		}
	}

	public Text PlayerName {
		get {
			return playerName;
		}
	}

	public Text Score {
		get {
			return score;
		}
	}
}
