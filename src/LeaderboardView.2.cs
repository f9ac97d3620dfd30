/*
 * Builds the leaderboard list at startup. It requests the TopScore statistic from the Leaderboard,
 * waits until playerList has entries, then instantiates one row per entry under the vertical box.
 * Entries at positions 0 to 2 get the top-three prefab with a rank sprite; all others get the
 * plain row prefab.
 */
using System.Collections ;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LeaderboardView : MonoBehaviour {

	[SerializeField]
    Leaderboard leaderboard;
    [SerializeField]
	GameObject playerRankPreFab;
    [SerializeField]
	GameObject leaderboardPlayerSlotPrefab;
    [SerializeField]
	GameObject leaderboardPlayerSlotTopPrefab;
    [SerializeField]
	GameObject verticalBox;

	

	public GameObject PlayerRankPreFab {
		get {
			return playerRankPreFab;
		}
	}

	public GameObject LeaderboardPlayerSlotPrefab {
		get {
			return leaderboardPlayerSlotPrefab;
		}
	}

	public GameObject LeaderboardPlayerSlotTopPrefab {
		get {
			return leaderboardPlayerSlotTopPrefab;
		}
	}

	public GameObject VerticalBox {
		get {
			return verticalBox;
		}
	}

    IEnumerator Start()
    {
        leaderboard.GetLeaderBoard(0, "TopScore", 0);
		
		// WaitUntil checks once per frame; if no player ever arrives, Start stays suspended and no
		// rows appear.
		yield return new WaitUntil(()=> leaderboard.playerList.Count > 0);

        foreach (PlayerLeaderboardEntry player in leaderboard.playerList)
        {
			int rank = player.Position;
			string name = player.DisplayName;
			int score = player.StatValue;
			if(rank<3)
			{
				// Passing false positions the new row relative to the box instead of keeping its
				// world position.
				GameObject instantiatedView = Instantiate(LeaderboardPlayerSlotTopPrefab, VerticalBox.transform, false);
				LeaderboardPlayerSlotTop3View slot = instantiatedView.GetComponent<LeaderboardPlayerSlotTop3View>();
				// Position is zero-based, so position 0 shows as rank 1 and picks RankSprites[0].
				slot.PlayerRank.text = (rank+1).ToString();
				slot.RankImage.sprite = slot.RankSprites[rank];
				slot.PlayerName.text = name;
				slot.Score.text = score.ToString();
			}
			else
			{
				GameObject instantiatedView = Instantiate(LeaderboardPlayerSlotPrefab, VerticalBox.transform, false);
				LeaderboardPlayerSlot slot = instantiatedView.GetComponent<LeaderboardPlayerSlot>();
				slot.PlayerRank.text = (rank+1).ToString();
				slot.PlayerName.text = name;
				slot.Score.text = score.ToString();
			}
        }
    }
    
}
