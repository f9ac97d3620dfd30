/*
 * Drives one match over a networked game-state entity using Photon Bolt. On the owning peer, which
 * acts as host, it seeds the shark data and start countdown, waits for a Match to set the match
 * length, and runs coroutines in order: the start countdown, then the match clock, which finally
 * sends a GameEndEvent through every entity, plus an analytics sampler. On every peer, callbacks
 * on state properties turn each networked change into UI: timers, leaderboard rows, crowns, shark
 * alerts, the blood overlay and the level prefab. The leaderboard dictionary persists between
 * calls, so OrderPlayers accumulates every player name it has seen.
 */
using Bolt;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
///  This class is the main network loop, It's where all other classes come together to mesh into one.
///  Keep this neat but organized
/// </summary>
public class GameDataEventListener : EntityEventListener<IGameState> {
    /// <summary>
    /// False before Bolt attaches the state, so callers can poll this at any time.
    /// </summary>
    public bool IsGameOver { get { return state != null && state.GameTime <= 0; } }

    /// <summary>
    /// Used to store the scriptable data 
    /// </summary>
    public GrowingThresholds growingData;
    /// <summary>
    /// Its placementPoints array is indexed by finishing rank in OnEvent, both for the end screen
    /// and for the experience sent to each player.
    /// </summary>
    public MatchPlacementsConfig matchPlacements;

    /// <summary>
    /// Raised from the SharkData.SharkScore callback; the null-conditional invoke makes having no
    /// subscriber harmless.
    /// </summary>
    public System.Action SharkScoreAction;
    /// <summary>
    /// Receives the new SharkLevel value each time it changes.
    /// </summary>
    public System.Action<int> SharkLevelAction;

    /// <summary>
    /// Resources paths indexed by state.ChosenLevel, so it needs an entry for every level index the
    /// host can pick.
    /// </summary>
    public List<string> geometryList = new List<string>();
    /// <summary>
    /// Rendering the game parts
    /// </summary>
    public MatchUI playerCanvas;
    /// <summary>
    /// Keyed by PlayerName and never pruned, so a player keeps their last known score here after
    /// leaving PlayerScores.
    /// </summary>
    public Dictionary<string, int> leaderboard;
    public Dictionary<NetworkId, int> Ids;
    public bool leaderboardSet;
    /// <summary>
    /// Latch so the FinalTimer animation starts only once per match.
    /// </summary>
    public bool lastFive = false;
    private System.DateTime timeMatchStart;
    /// <summary>
    /// Name of the player whose crown sound last played; it stops the sound repeating on later
    /// score updates while the leader stays the same.
    /// </summary>
    private string oldCrowned;

    /// <summary>
    /// Whole-second match length read in GetMatch.
    /// </summary>
    public int originalTime;

    /// <summary>
    /// The local player's entity; OnEvent uses it to mark this player's own row on the end screen.
    /// </summary>
    public BoltEntity myPlayer;

    /// <summary>
    /// Set from outside; GetMatch polls until it is non-null.
    /// </summary>
    [HideInInspector] public Match match;

    public override void Attached() {
        // Publishes this listener through a static field so other code can reach the current match
        // state.
        GameLogic.gameData = this;
        playerCanvas = GameLogic.sceneRefs.MatchCanvas;


        /// Setting up our timers clientside for showing on UI
        //Setting up Game timer
        if (entity.isOwner) {
            //Starting Gamestart timer
            StartCoroutine(GetMatch());
            // The countdown runs 4, 3, 2, 1, 0, one step per real second in GameStartTimer; each
            // step reaches every peer through StartTimeUpdate.
            state.GameStartCountDown = 4;
            state.SharkData.IsSharkAvailable = true;
            // Full health for the current shark level; HealthUpdate divides by the same table
            // entry, so the bar starts at 1.
            state.SharkData.CurrentHealth = growingData.SharkGrowth[state.SharkData.SharkLevel].Health;
            StartCoroutine(GameStartTimer());
        }


        // Null-conditional here only; the later UI callbacks dereference playerCanvas directly.
        playerCanvas?.StartAnimation(UiEvents.FingerDrag);



        /// Attaching new scripts for listening too events that trigger on client
        state.AddCallback("PlayerScores[]", ScoresUpdated);
        // Each callback below runs on every peer, the host included, whenever that property
        // changes.
        state.AddCallback("SharkData.SharkScore", SharkScoreUpdate);
        state.AddCallback("SharkData.SharkLevel", SharkLevelUpdate);
        // Adding callback to perform the effect for health (Show blood if too low)
        state.AddCallback("SharkData.CurrentHealth", HealthUpdate);
        state.AddCallback("SharkData.IsSharkAvailable", HuntShark);
        state.AddCallback("SharkData.PlayerName", NewShark);
        state.AddCallback("GameTime", TimeUpdate);
        state.AddCallback("GameStartCountDown", StartTimeUpdate);
        // The level loads on a change of LevelRotation, not of ChosenLevel, so ChosenLevel must
        // already hold the wanted index when the rotation is written.
        state.AddCallback("LevelRotation", InstantiateLevel);
        leaderboardSet = false;
        leaderboard = new Dictionary<string, int>();
        Ids = new Dictionary<NetworkId, int>();


        //Makes game show ads
        if (!Progress.PurchasedNoAds) {
            GameLogic.showInterstitialAd = true;
        }

    }

    /// <summary>
    /// Runs alongside GameStartTimer and waits one frame at a time until match is assigned, then
    /// writes the configured length into the networked clock.
    /// </summary>
    IEnumerator GetMatch() {

        yield return new WaitUntil(() => match != null);

        state.GameTime = match.gameConfig.gameData.Match.matchTime;
        // The cast drops any fractional second.
        originalTime = (int)state.GameTime;

    }


    /// <summary>
    /// This is used to randomise the map
    /// We will have multiple pre-set terrains we pick from for fairness and also less cost on coding.
    /// I'm guessing this would never be considering randomising terrain.
    /// </summary>
    void InstantiateLevel() {
        // Pick-ups tracked for an earlier level are cleared before the new geometry appears.
        GameLogic.pickUpsInScene.Clear();
        string levelPrefab = geometryList[state.ChosenLevel];

        //Get the prefab and instantiate it
        GameObject levelObject = (GameObject)Resources.Load(levelPrefab);
        // Centred at x and z zero, keeping the prefab's own height, and turned about the vertical
        // axis by LevelRotation degrees.
        Instantiate(levelObject, new Vector3(0, levelObject.transform.position.y, 0), Quaternion.Euler(0, state.LevelRotation, 0));
        // Needs an object tagged LightingMoodChanger that carries a MoodChanger.
        GameObject.FindWithTag("LightingMoodChanger").GetComponent<MoodChanger>().ChangeToBoatMood();
    }

    public void SharkScoreUpdate() {
        SharkScoreAction?.Invoke();
    }

    public void SharkLevelUpdate() {
        SharkLevelAction?.Invoke(state.SharkData.SharkLevel);
    }

    public void HuntShark() {
        foreach (var entity in BoltNetwork.entities) {
            PlayerBehavior item;
            GameLogic.currentPlayers.TryGetValue(entity.gameObject, out item);
            if (item != null && item.state.PlayerInfo.PlayerName != state.SharkData.PlayerName) {
            }
        }
    }


    //If new shark emerges alert the other players (not the shark)
    public void NewShark() {
        // Finds the shark's colour by matching SharkData.PlayerName against the score slots.
        Color sharkColor = state.PlayerScores.FirstOrDefault(pl => pl.PlayerName == state.SharkData.PlayerName).PlayerColor;
        foreach (var entity in BoltNetwork.entities) {
            PlayerBehavior item;
            GameLogic.currentPlayers.TryGetValue(entity.gameObject, out item);
            // Only players not flagged as shark are alerted, so the new shark sees no alert of its
            // own.
            if (item != null && item.state.PlayerInfo.IsShark == false) {
                item.NewJawsAlert(state.SharkData.PlayerNickname, sharkColor);
            }
        }
    }

    public void TimeUpdate() {
        // For example, GameTime 65 gives minutes 1 and seconds 5, shown as "1:05" because D2 pads
        // the seconds to two digits.
        int minutes = (int)(state.GameTime / 60);
        int seconds = (int)(state.GameTime % 60);
        playerCanvas.TimerText.text = string.Format("{0:D1}:{1:D2}", minutes, seconds);
        // The host lowers GameTime by exactly 1 each tick, so each whole value 60, 30 and 10 is
        // hit once and fires its toast once.
        switch ((int)state.GameTime) {
            case 60:
                playerCanvas.StartAnimation(UiEvents.MinuteLeft, 1.33f);
                break;
            case 30:
                playerCanvas.StartAnimation(UiEvents.HalfMinuteLeft, 1.33f);
                break;
            case 10:
                playerCanvas.StartAnimation(UiEvents.TenLeft, 1.33f);
                break;
        }
        // Covers the values 5 down to 0; every tick rewrites the number in the first child of the
        // FinalTimer holder.
        if (state.GameTime < 6) {
            if (!lastFive) {
                playerCanvas.StartAnimation(UiEvents.FinalTimer, 5f);
                lastFive = true;
            }
            playerCanvas.AnimationHolders[UiEvents.FinalTimer].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = state.GameTime.ToString();
            lastFive = true;
        }
    }

    public void StartTimeUpdate() {
        // A non-zero value replays the countdown animation; zero hides it and fires the letterbox
        // slide and finger-drag fade triggers.
        playerCanvas.StartTimerText.text = state.GameStartCountDown.ToString();
        if (state.GameStartCountDown != 0) {
            playerCanvas?.StartAnimation(UiEvents.StartTimer);
        } else {
            playerCanvas.AnimationHolders[UiEvents.StartTimer].SetActive(false);
            playerCanvas.AnimationHolders[UiEvents.Letterbox].GetComponent<Animator>().SetTrigger("LetterboxSlide");
            playerCanvas.AnimationHolders[UiEvents.FingerDrag].GetComponent<Animator>().SetTrigger("FingerDragFade");
        }

        // Runs on every countdown change, not only at zero, and searches the scene for the Match
        // each time.
        FindObjectOfType<Match>().ClientStarted();
    }


    /// <summary>
    /// The blood overlay depends on the healthbar value
    /// </summary>
    public void HealthUpdate() {
        // Only entities that map to a PlayerBehavior flagged as shark get their health bar
        // updated.
        foreach (var entity in BoltNetwork.entities) {
            PlayerBehavior item;
            GameLogic.currentPlayers.TryGetValue(entity.gameObject, out item);
            if (item == null || item.state.PlayerInfo.IsShark == false) {
                continue;
            }
            // For example, 30 health out of a level maximum of 100 gives 0.3.
            item.healthBar.value = (float)state.SharkData.CurrentHealth / (float)growingData.SharkGrowth[state.SharkData.SharkLevel].Health;
            //If the health bar is low, display the heart beat/blood screen
            //We need the is local to display to the player
            if (item.entity.hasControl && item.healthBar.value <= 0.3f) {
                //Calucating the value so it's inverted
                float percent = item.healthBar.value * 100 / 30 - 1;
                playerCanvas.Blood.GetComponent<CanvasGroup>().alpha = percent * -1;
            } else if (item.entity.hasControl && item.healthBar.value > 0.3f) {
                // Only the locally controlled shark touches the overlay, so a remote shark's
                // health never shows blood on this screen.
                playerCanvas.Blood.GetComponent<CanvasGroup>().alpha = 0;
            }
        }
    }

    /// <summary>
    /// Bolt array-callback signature; the state parameter hides the field and is cast back to
    /// IGameState.
    /// </summary>
    public void ScoresUpdated(IState state, string path, ArrayIndices indices) {
        IGameState s = state as IGameState;
        IOrderedEnumerable<KeyValuePair<string, int>> leadorder = OrderPlayers(s);

        // Fills the three on-screen rows; row i shows the i-th highest score from leadorder, while
        // the guard checks whether score slot i is filled.
        for (int i = 0; i < 3; i++) {
            if (s.PlayerScores[i].PlayerName != null) {
                PlayerInfo player = s.PlayerScores.First((p) => p.PlayerName == leadorder.ElementAt(i).Key);
                Entry entry = playerCanvas.LeaderboardPanel.Entries[i];

                // Falls back to PlayerName when no nickname is set.
                if (string.IsNullOrEmpty(player.PlayerNickname)) {
                    entry.PlayerName.text = player.PlayerName;
                } else {
                    entry.PlayerName.text = player.PlayerNickname;
                }
                entry.PlayerName.color = player.PlayerColor;
                entry.PlayerScore.text = leadorder.ElementAt(i).Value.ToString();
                entry.PlayerScore.color = player.PlayerColor;
                entry.JawsIndicator.gameObject.SetActive(player.IsShark);
            }
        }

        foreach (var entity in BoltNetwork.entities) {
            PlayerInfo topPlayer = s.PlayerScores.First((p) => p.PlayerName == leadorder.ElementAt(0).Key);

            PlayerBehavior item;
            GameLogic.currentPlayers.TryGetValue(entity.gameObject, out item);
            if (item == null) {
                continue;
            }

            //No crown if in loading
            if (item.state.PlayerInfo.PlayerScore == 0) {
                continue;
            }

            bool isOwner = item.state.PlayerInfo.PlayerName == topPlayer.PlayerName;
            //This is so we can display who's the hot shot locally.
            if (isOwner) {
                //Has to have at least some points to get the crown
                item.crown.SetActive(!item.state.PlayerInfo.IsDisabled);
            } else {
                item.crown.SetActive(false);
            }

            // After the first play oldCrowned equals the leader, so the sound plays once per
            // change of leader.
            if (oldCrowned == topPlayer.PlayerName) {
                continue;
            }

            if (isOwner) {
                item.crownSFX.Play();
                oldCrowned = item.state.PlayerInfo.PlayerName;
            }
        }
    }

    /// <summary>
    /// On receipt, builds the final standings on this peer, then freezes the entities it owns and
    /// sends each its placement experience.
    /// </summary>
    public override void OnEvent(GameEndEvent evnt) {
        IOrderedEnumerable<KeyValuePair<string, int>> leadorder = OrderPlayers(state);

        for (int i = 0; i < leadorder.Count(); i++) {
            if (state.PlayerScores[i].PlayerName != null) {
                PlayerInfo player = state.PlayerScores.First((p) => p.PlayerName == leadorder.ElementAt(i).Key);
                PlayerBehavior playerBeh;
                GameLogic.currentPlayers.TryGetValue(myPlayer.gameObject, out playerBeh);
                // The local row is found by comparing nicknames.
                bool owner = playerBeh.state.PlayerInfo.PlayerNickname == player.PlayerNickname;
                string playerText = string.IsNullOrEmpty(player.PlayerNickname) ? player.PlayerName : player.PlayerNickname;
                // placementPoints[i] is the reward shown for rank i, so the array needs at least
                // as many entries as there are ranked players.
                playerCanvas.AddPlayer(playerText, leadorder.ElementAt(i).Value, matchPlacements.placementPoints[i], player.PlayerColor, owner);
            }
        }


        /// Remote players update ///
        foreach (var entity in BoltNetwork.entities) {

            PlayerBehavior item;
            GameLogic.currentPlayers.TryGetValue(entity.gameObject, out item);
            // Only entities owned on this peer are frozen, so each entity is stopped and rewarded
            // by one peer.
            if (item == null || item.entity.isOwner == false) {
                continue;
            }

            item.characterController.enabled = false;
            item.state.CanMove = false;
            item.radar.gameObject.SetActive(false);
            GiveExperienceEvent gameEvent = GiveExperienceEvent.Create(entity);

            // Finds the player's rank by name and sends that rank's points, for example rank 0
            // receiving placementPoints[0].
            for (int i = 0; i < leadorder.Count(); i++) {
                if (leadorder.ElementAt(i).Key == item.state.PlayerInfo.PlayerName) {
                    gameEvent.Experience = matchPlacements.placementPoints[i];

                    Debug.Log("THIS WAS SENT = " + matchPlacements.placementPoints[i]);
                    gameEvent.Send();
                }
            }
        }

        playerCanvas.UpdateRewardedAdUI(true, false, 0);
        playerCanvas.AnimationHolders[UiEvents.FinishLeaderBoard].GetComponent<Animator>().SetTrigger("ToastLeaderboard");
        playerCanvas.AnimationHolders[UiEvents.MatchPlacement].GetComponent<Animator>().SetTrigger("ToastPlacement");

    }

    /// <summary>
    /// Adds new names, then overwrites the scores of every filled slot, and returns a sort by
    /// score, highest first. The sort is deferred LINQ, so each ElementAt call enumerates and sorts
    /// the dictionary again, and ties keep dictionary order because OrderBy is stable. For example,
    /// A 10 and B 25 give B then A.
    /// </summary>
    private IOrderedEnumerable<KeyValuePair<string, int>> OrderPlayers(IGameState state) {
        NetworkArray_Objects<PlayerInfo> players = state.PlayerScores;
        for (int i = 0; i < players.Length; i++) {
            if (players[i].PlayerName != null && !leaderboard.ContainsKey(players[i].PlayerName)) {
                leaderboard.Add(players[i].PlayerName, players[i].PlayerScore);
            }
        }

        for (int i = 0; i < players.Length; i++) {
            if (players[i].PlayerName != null) {
                leaderboard[players[i].PlayerName] = players[i].PlayerScore;
            }
        }

        //Get the top three and then display them locally
        return leaderboard.OrderByDescending(entry => entry.Value);
    }


    /// Co-routines ///
    IEnumerator GameStart() {
        //Unfreeze the characters

        foreach (var entity in BoltNetwork.entities) {
            // Unfreezes every known player and starts a bot for each entity that no connection
            // controls.
            PlayerBehavior item;
            GameLogic.currentPlayers.TryGetValue(entity.gameObject, out item);
            if (item != null) {
                item.state.CanMove = true;
                if (!item.entity.isControlled) {
                    item.StartBot();
                }
            }
        }

        //Get time left in the state, create a visual time clock
        //Then decrement
        while (state.GameTime > 0) {
            // WaitForSeconds uses scaled time, unlike the start countdown, so the match clock
            // follows Time.timeScale.
            yield return new WaitForSeconds(1f);
            //HOST
            state.GameTime--;
        }

        // One GameEndEvent is sent per entity, each naming the slot with the highest PlayerScore
        // as winner.
        if (state.GameTime < 1) {
            foreach (var entity in BoltNetwork.entities) {
                GameEndEvent gameEvent = GameEndEvent.Create(entity);
                PlayerInfo player = state.PlayerScores.OrderByDescending(p => p.PlayerScore).First();
                gameEvent.WinnerName = player.PlayerName;
                gameEvent.Send();
            } 
        }
    }

    IEnumerator GameStartTimer() {
        //Make sure everyone has count down visuals
        GameLogic.sceneRefs.MoodLight.ChangeToBoatMood();
        while (state.GameStartCountDown > 0) {
            // Realtime waits keep the start countdown at about four wall-clock seconds whatever
            // the time scale is.
            yield return new WaitForSecondsRealtime(1f);
            //HOST
            state.GameStartCountDown--;
        }

        if (state.GameStartCountDown < 1) {
            timeMatchStart = System.DateTime.UtcNow;

            GameLogic.sceneRefs.MoodLight.ChangeToBoatMood();

            //Then run start all the coroutines and allow players to move
            UiEvents startEvent = match.mode == GameMode.SharkOnly ? UiEvents.JawsToast : UiEvents.StartToast;
            float toastTime = match.mode == GameMode.SharkOnly ? 10f : 10f;
            playerCanvas.StartAnimation(match.mode == GameMode.SharkOnly ? UiEvents.JawsToast : UiEvents.StartToast, toastTime);

            playerCanvas.AnimationHolders[startEvent].GetComponent<Animator>().SetTrigger(match.mode == GameMode.SharkOnly ? "StartToastJaws" : "StartToast");
            // The match clock and the analytics sampler both start only after the countdown
            // reaches zero.
            StartCoroutine(GameStart());

            //Analytics
            StartCoroutine(GatherAllPlayersScoreOverTime());
        }
    }

    /// <summary>
    /// Host-side sampler: after a one-second delay it records the average score of filled slots
    /// every ten real seconds while the clock runs.
    /// </summary>
    IEnumerator GatherAllPlayersScoreOverTime() {
        yield return new WaitForSecondsRealtime(1f);
        int averageScore = 0;
        int totalScore = 0;
        List<int> playerScoresVsTime = new List<int>();
        List<List<int>> pList = new List<List<int>>();

        foreach (PlayerInfo p in state.PlayerScores) {
            pList.Add(new List<int>());
        }
        // Uses the rounded clock, so sampling stops once GameTime rounds to zero; the first sample
        // comes about 11 seconds after the match starts.
        while (Mathf.RoundToInt(state.GameTime) > 0) {
            yield return new WaitForSecondsRealtime(10f);
            if (state.GameTime > 0f) {
                totalScore = 0;
                foreach (PlayerInfo p in state.PlayerScores) {
                    if (p.PlayerName != null) {
                        totalScore += p.PlayerScore;
                    }
                }
                averageScore =  totalScore/state.PlayerScores.Count(p => p.PlayerName != null);
                // Integer division over the filled slots of PlayerScores only. For example, scores
                // 30 and 50 in a four-slot array give 80 / 2 = 40.
                playerScoresVsTime.Add(averageScore);
            }
        }
        // The whole series is reported once, after the clock has run out.
        Analytics.Match.PlayerScores(playerScoresVsTime);
    }
}
