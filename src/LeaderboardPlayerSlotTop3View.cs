/*
 * Holds the widgets of a top-three leaderboard row: rank, name and score texts, plus a rank image.
 * LeaderboardView indexes RankSprites by the zero-based rank, so the list needs entries 0, 1 and
 * 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardPlayerSlotTop3View : Sirenix.OdinInspector.SerializedMonoBehaviour {

	

	[SerializeField]
	private Text playerRank;
	[SerializeField]
	private Image rankimage;
	[SerializeField]
	private Text playerName;
	[SerializeField]
	private Text score;
	[SerializeField]
	private List<Sprite> rankSprites;

	public Text PlayerRank {
		get {
			return playerRank;
		}
	}

	public Image RankImage {
		get {
			return rankimage;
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

	public List<Sprite> RankSprites {
		get {
			return rankSprites;
		}
	}
}
