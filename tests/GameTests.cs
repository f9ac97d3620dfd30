/*
 * End-to-end tests of the game through its scenes: the lobby after login, quick matchmaking with
 * its host-or-join roll and single-player fallback with bots, a whole match from countdown to
 * ranked results and experience, the return to the lobby, and a client fed entities and events as
 * if from a server. Tests drive the UI through Actions by object name, advance time with
 * EngineDriver and read the shared statics of GameLogic. Config is the loaded game data, so a test
 * sets match time and server chance on it before pressing play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bolt;
using Bolt.Matchmaking;
using CALDEZO.IO;
using NUnit.Framework;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class GameTests
{
	/// <summary>
	/// Each test gets its own device identifier, so it starts as a different player.
	/// </summary>
	[SetUp]
	public void SetUp() => SystemInfo.deviceUniqueIdentifier = "device-" + Guid.NewGuid().ToString("N");

	// A returning player's start: consent stored, so the boot scene goes on to the lobby.
	static Match StartLobby(Action prefs = null)
	{
		// Consent is stored right after the start, before the boot's delayed load reads it, so the
		// boot goes to the menu rather than the legal notice; the prefs callback can set more
		// before that load.
		Scenes.Start();
		Prefs.SetBool("Consented", true);
		prefs?.Invoke();
		EngineDriver.RunSeconds(0.5f);
		Assert.AreEqual(Scenes.Menu, SceneManager.GetActiveScene().name);
		return Object.FindObjectOfType<Match>();
	}

	static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	static string Text(string name) => Get<TextMeshProUGUI>(name).text;
	static GameData Config => Assets.GameConfig.gameData;
	static MatchUI Hud => GameLogic.sceneRefs.MatchCanvas;

	static void RunUntil(Func<bool> done, float seconds, string what)
	{
		// Steps of 0.1 s until the condition holds or the time is spent; the final assert fails
		// with the message if it never held.
		for (var t = 0f; t < seconds && !done(); t += 0.1f) EngineDriver.Step(0.1f);
		Assert.IsTrue(done(), what);
	}

	/// <summary>
	/// Rows of the end-of-match leaderboard, in display order.
	/// </summary>
	static List<LeaderboardEntry> EndList => Hud.AnimationHolders[UiEvents.FinishLeaderBoard].GetComponentsInChildren<LeaderboardEntry>().ToList();

	// Clicks play and runs the match (of the given length) until the end-of-match list shows its continue button.
	static void PlayMatch(float matchTime, float serverChance)
	{
		Config.Match.matchTime = matchTime;
		Config.MatchMaking.randomServerChance = serverChance;
		Actions.Click("PlayButton");
		// The time limit covers the search for a server and the match itself, with 15 s to spare.
		RunUntil(() => GameObject.Find("Continue") != null, Config.MatchMaking.serverSearchTime + matchTime + 15f, "the continue button shows");
	}

	[Test]
	public void LobbyStartLogsInAppliesTitleDataAndRestoresNicknameAndMode()
	{
		var match = StartLobby(() =>
		{
			Prefs.SetString("Nickname", "Captain");
			PlayerPrefs.SetInt("SelectedGameMode", (int)GameMode.BoatOnly);
			// A partial GameData JSON: only matchTime is given, and it replaces the config's
			PlayFabBackend.TitleData["GameData"] = "{\"Match\":{\"matchTime\":99}}";
		});

		Assert.IsTrue(Account.isLoggedIn);
		Assert.IsTrue(Prefs.GetBool("HasFirstPlayFabLogin"), "the first login merges the saved progress");
		Assert.AreEqual(99f, match.gameConfig.gameData.Match.matchTime, "the title data's GameData replaces the config's");
		Assert.AreEqual("Captain", Match.nickname);
		Assert.AreEqual("Captain", Get<TMPro.TMP_InputField>("NicknameField").text, "the saved nickname shows in its field");
		Assert.AreEqual(GameMode.BoatOnly, match.mode);
		// BoatOnly is shown as Hunter, SharkOnly as Jaws.
		Assert.AreEqual("Hunter", Text("ModeText"));
		Assert.IsFalse(Get<Button>("HunterButton").interactable, "the selected mode can't be clicked again");
		Assert.IsNotNull(GameObject.Find("RedFishingBoat"), "the default boat skin stands in the lobby");
		Assert.IsNotNull(GameObject.Find("Jaws"), "and the default shark");
		// Experience starts at zero for the new device.
		Assert.AreEqual("0", Text("ExperienceText"));

		Actions.Click("JawsButton");
		Assert.AreEqual(GameMode.SharkOnly, match.mode);
		Assert.AreEqual((int)GameMode.SharkOnly, PlayerPrefs.GetInt("SelectedGameMode"));
		Assert.AreEqual("Jaws", Text("ModeText"));
		Assert.IsTrue(Get<Button>("HunterButton").interactable, "the mode left is offered again");
		Assert.IsFalse(Get<Button>("JawsButton").interactable);

		// Type writes the text after the object's name into that field.
		Actions.Type("NicknameField Skipper");
		Assert.AreEqual("Skipper", Prefs.GetString("Nickname"));
	}

	[Test]
	public void QuickMatchWithNoOneToJoinFallsBackToSinglePlayerWithSevenBots()
	{
		StartLobby();
		Config.MatchMaking.randomServerChance = 0f;
		Actions.Click("PlayButton");
		Assert.IsTrue(BoltNetwork.isClient, "the roll makes it a client looking for a room");
		Assert.IsNull(GameObject.Find("PlayPanel"), "the play panel gives way to the waiting panel");

		// Within 1 s the client finds no room, and the game starts a match of its own as server.
		EngineDriver.RunSeconds(1f);
		Assert.IsTrue(BoltNetwork.isServer, "single player runs the match itself");
		var players = GameLogic.currentPlayers.Values.ToList();
		// Eight players: the local one plus seven bots.
		Assert.AreEqual(8, players.Count);
		Assert.AreEqual(1, players.Count(p => p.entity.hasControl), "the local player");
		Assert.AreEqual(7, players.Count(p => p.name.EndsWith("_Bot")));
		// Player names run Player_1 to Player_8, while the seven bots take nicknames from the
		// config's list.
		CollectionAssert.AreEquivalent(Enumerable.Range(1, 8).Select(i => "Player_" + i), GameLogic.gameData.state.PlayerScores.Select(p => p.PlayerName));
		Assert.AreEqual(7, GameLogic.gameData.state.PlayerScores.Count(p => Config.Match.botNameList.Contains(p.PlayerNickname)));
		Assert.AreEqual(1, Prefs.GetInt("First5"), "a first match counts toward the easy shark games");
		Assert.IsFalse(GameLogic.sceneRefs.Lobby.activeSelf, "the countdown brings the match HUD in");
		Assert.IsNotNull(GameObject.Find("Timer"));
		Assert.AreSame(GameLogic.gameData.myPlayer.transform, GameLogic.sceneRefs.FollowCam.target, "the camera follows the local player");
	}

	[Test]
	public void CancellingAQuickMatchKeepsTheLobbyOnBothRollsAndALaterMatchPlays()
	{
		StartLobby();
		foreach (var chance in new[] { 1f, 0f }) // the roll that hosts, then the one that joins as a client
		{
			Config.MatchMaking.randomServerChance = chance;
			Actions.Click("PlayButton");
			EngineDriver.RunFrames(2);
			Actions.Click("CancelButton");
			EngineDriver.RunSeconds(10f, 0.1f);
			Assert.IsTrue(GameLogic.sceneRefs.Lobby.activeSelf, "the lobby stays after cancel, chance " + chance);
			Assert.IsFalse(BoltNetwork.isRunning, "no match starts");
			Assert.IsNotNull(GameObject.Find("PlayButton"));
			Assert.AreEqual("", Text("StatusText"), "the search's countdown stops too");
		}
		// After both cancels, a hosted match of 5 s plays to the end with all eight players.
		PlayMatch(5f, 1f);
		Assert.AreEqual(8, GameLogic.currentPlayers.Count);
	}

	[Test]
	public void AMatchCountsDownRunsItsClockAndEndsWithEightRankedPlayersAndTheirExperience()
	{
		StartLobby();
		Config.Match.matchTime = 20f;
		Config.MatchMaking.randomServerChance = 1f;
		Actions.Click("PlayButton");
		EngineDriver.RunFrames(2);
		Assert.IsTrue(BoltNetwork.isServer, "the roll makes it a quick host");
		StringAssert.StartsWith("Quick", BoltMatchmaking.CurrentSession.HostName);
		// One second short of the search time no game data exists yet; it appears within the next
		// 2 s.
		EngineDriver.RunSeconds(Config.MatchMaking.serverSearchTime - 1f, 0.1f);
		Assert.IsTrue(GameLogic.gameData == null, "it waits the search time for players");
		RunUntil(() => GameLogic.gameData != null, 2f, "alone after the search time, it plays single player");

		var countdown = new List<string>();
		var clock = new List<string>();
		// Each new text of the countdown and the clock is recorded once, so the lists hold the
		// sequence of values shown.
		RunUntil(() =>
		{
			if (Hud.StartTimerText.text != countdown.LastOrDefault()) countdown.Add(Hud.StartTimerText.text);
			if (Hud.TimerText.text != clock.LastOrDefault()) clock.Add(Hud.TimerText.text);
			return clock.Contains("0:00");
		}, 30f, "the clock runs out");
		CollectionAssert.AreEqual(new[] { "", "4", "3", "2", "1", "0" }, countdown);
		// The clock starts blank, then counts from 0:20 down to 0:00, 21 values for a 20 s match.
		CollectionAssert.AreEqual(new[] { "" }.Concat(Enumerable.Range(0, 21).Reverse().Select(s => $"0:{s:D2}")), clock);
		// The level's object name is the second segment of its prefab path, with "(Clone)" as
		// Instantiate adds.
		Assert.IsNotNull(GameObject.Find(Prefabs.Levels[GameLogic.gameData.state.ChosenLevel].Split('/')[1] + "(Clone)"), "the chosen level was loaded");
		Assert.Greater(Object.FindObjectOfType<ServerCallbacks>().spawnedPickups.Count, 10, "swimmers spawn while the clock runs");

		// Half a second after time runs out, the results are shown.
		EngineDriver.RunSeconds(0.5f, 0.1f);
		var rows = EndList;
		Assert.AreEqual(8, rows.Count);
		// Each row's reward is the placement points of its rank, so the list equals
		// placementPoints in order.
		CollectionAssert.AreEqual(Assets.Placements.placementPoints.Select(p => p.ToString()), rows.Select(r => r.ExpReward.text));
		var scores = rows.Select(r => int.Parse(r.PlayerScore.text)).ToList();
		CollectionAssert.AreEqual(scores.OrderByDescending(s => s), scores, "ranked by score");
		var mine = rows.Single(r => r.PlayerIndicator.activeSelf);
		// The local row is the only one with its indicator shown.
		Assert.AreEqual(int.Parse(mine.ExpReward.text), Service.Progress.Experience.Value, "the local player's placement XP is given");
		Assert.IsTrue(GameLogic.currentPlayers.Values.All(p => !p.state.CanMove), "everyone stops");
		Assert.IsTrue(new[] { "TimesUp", "WinBoat", "WinShark" }.Any(n => GameObject.Find(n) != null), "the result toast shows");
		Assert.IsTrue(PlayFabBackend.Events.Any(e => e.EventName == "MatchEnded"));
		Assert.IsFalse(GameLogic.sceneRefs.MusicHumans.isPlaying);

		RunUntil(() => GameObject.Find("Continue") != null, Config.Match.continueDelay + 1f, "the continue button shows after its delay");
	}

	[Test]
	public void ContinueBringsBackTheLobbyWithTheMatchCleared()
	{
		StartLobby();
		PlayMatch(5f, 2f);
		// The match gave experience, so the lobby's text after Continue can be checked against it.
		var xp = Service.Progress.Experience.Value;
		Assert.Greater(xp, 0);

		Actions.Click("Continue");
		EngineDriver.RunFrames(3);
		Assert.AreEqual(Scenes.Menu, SceneManager.GetActiveScene().name);
		Assert.IsTrue(GameObject.Find("LobbyCanvas").activeSelf);
		Assert.IsNotNull(GameObject.Find("PlayButton"));
		Assert.IsFalse(BoltNetwork.isRunning, "the lobby shuts the match's server down");
		Assert.IsEmpty(GameLogic.currentPlayers);
		Assert.IsEmpty(Object.FindObjectsOfType<BoltEntity>());
		Assert.AreEqual(xp.ToString(), Text("ExperienceText"));
	}

	[Test]
	public void AClientMirrorsTheServersEntitiesStateAndEvents()
	{
		StartLobby();
		// Starts as a client with no server; Connected is then called by hand, as when the
		// connection succeeds.
		BoltLauncher.StartClient();
		EngineDriver.RunFrames(3);
		// What the networking library reports once the client reaches a server: the matchmaking starts the match.
		Object.FindObjectOfType<Matchmaking>().Connected(null);
		EngineDriver.RunFrames(5);

		// ReceiveEntity makes an entity appear as if sent by the server; the last argument marks
		// whether this client controls it, which makes me the local player.
		var gameData = BoltNetwork.ReceiveEntity(BoltPrefabs.GameData, null, Vector3.zero, Quaternion.identity, false);
		Assert.AreSame(gameData.GetComponent<GameDataEventListener>(), GameLogic.gameData);
		var state = GameLogic.gameData.state;
		var token = new SkinToken { sharkSkin = "Hammerhead", boatSkin = "SailBoat", pName = "Captain" };
		var me = BoltNetwork.ReceiveEntity(BoltPrefabs.Player, token, new Vector3(10, 0, 0), Quaternion.identity, true);
		var other = BoltNetwork.ReceiveEntity(BoltPrefabs.Player, new SkinToken(), Vector3.zero, Quaternion.identity, false);
		var pb = me.GetComponent<PlayerBehavior>();
		Assert.AreEqual("Hammerhead(Clone)", pb.shark.name, "skins come from the attach token");
		Assert.AreEqual("SailBoat(Clone)", pb.ships.name);
		Assert.AreEqual("RedFishingBoat(Clone)", other.GetComponent<PlayerBehavior>().ships.name, "an empty token gets the defaults");
		Assert.AreSame(me, GameLogic.gameData.myPlayer);
		Assert.AreSame(me.transform, GameLogic.sceneRefs.FollowCam.target);
		// Pushing the stick straight up steers along world forward.
		GameLogic.sceneRefs.JoyStick.ProcessDirectionalInput(new Vector2(0, 1), 1f);
		Assert.AreEqual(Vector3.forward, pb.movControls.newMovDir, "the joystick steers the controlled player");

		state.LevelRotation = 90f;
		state.ChosenLevel = 1;
		// Level 1 is the Lagoon, turned 90° about y; a countdown of 3 shows as "3" and 65 s of
		// game time as "1:05".
		state.GameStartCountDown = 3;
		state.GameTime = 65f;
		for (var i = 0; i < 2; i++)
		{
			state.PlayerScores[i].PlayerName = "Player_" + (i + 1);
			// Player_1 scores 0 and Player_2 10, so Player_2 heads the leaderboard.
			state.PlayerScores[i].PlayerScore = 10 * i;
		}
		// Player_1 is the local player, nicknamed Captain.
		pb.state.PlayerInfo.PlayerName = "Player_1";
		pb.state.PlayerInfo.PlayerNickname = "Captain";
		state.PlayerScores[0].PlayerNickname = "Captain";
		// One step lets the client react to the new state.
		EngineDriver.Step();
		var level = GameObject.Find("Lagoon(Clone)");
		Assert.IsNotNull(level, "the level the server chose");
		Assert.AreEqual(90f, level.transform.eulerAngles.y, 0.01f);
		Assert.AreEqual("3", Hud.StartTimerText.text);
		Assert.AreEqual("1:05", Hud.TimerText.text);
		Assert.IsFalse(GameLogic.sceneRefs.Lobby.activeSelf);
		Assert.AreEqual("Player_2", Hud.LeaderboardPanel.Entries[0].PlayerName.text);

		var spawn = CreatePickUpEvent.Create(ReliabilityModes.ReliableOrdered);
		spawn.PickUpId = "Swimmer";
		spawn.InstanceId = "Swimmer_7";
		spawn.Position = new Vector3(50, 0, 50);
		spawn.Send();
		EngineDriver.RunFrames(2);
		// The pickup is created at the sent position and keyed by its instance id; the picked-up
		// event removes it by that key.
		Assert.AreEqual(new Vector3(50, 0, 50), GameLogic.pickUpsInScene["Swimmer_7"].transform.position);
		var picked = ServerPickedUpEvent.Create(ReliabilityModes.ReliableOrdered);
		picked.InstanceId = "Swimmer_7";
		picked.Send();
		EngineDriver.RunFrames(2);
		Assert.IsFalse(GameLogic.pickUpsInScene.ContainsKey("Swimmer_7"));

		GameEndEvent.Create(gameData).Send();
		var xp = GiveExperienceEvent.Create(me);
		xp.Experience = 75;
		xp.Send();
		EngineDriver.RunFrames(2);
		// Player_2 ranks first with 10 points, Captain second; Captain's row shows the 75 given by
		// the experience event.
		CollectionAssert.AreEqual(new[] { "Player_2", "Captain" }, EndList.Select(r => r.PlayerName.text));
		CollectionAssert.AreEqual(new[] { "100", "75" }, EndList.Select(r => r.ExpReward.text));
		Assert.IsTrue(EndList[1].PlayerIndicator.activeSelf);
		Assert.AreEqual(75, Service.Progress.Experience.Value, "the server's experience event reaches the local player");
	}
}
