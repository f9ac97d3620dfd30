/*
 * Drives whole single-player matches through the engine loop and checks movement, feeding,
 * evolution, the shark hand-offs, the bonus boat, the clock, bots, ads and spawning. Each test
 * begins with StartMatch, which boots the scenes, passes the lobby and steps frames until the
 * player's boat may move. From then on, the static properties read live state from GameLogic and
 * the loaded assets. Time advances only through EngineDriver in 0.05 s steps, so trigger overlaps,
 * timers and spawns happen only inside Run and RunUntil. Feed and Shoot stage collisions by moving
 * objects, so the engine's own overlap handling produces the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALDEZO.IO;
using MoreMountains.NiceVibrations;
using NUnit.Framework;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

public class PlayTests
{
	/// <summary>
	/// Each property is evaluated on every access, so it reflects the state at that moment. They
	/// only work once a match is running, because gameData and sceneRefs are cleared to null before
	/// each test.
	/// </summary>
	static GameData Config => Assets.GameConfig.gameData;
	static GrowingThresholds Growth => Assets.Growing;
	static MatchUI Hud => GameLogic.sceneRefs.MatchCanvas;
	/// <summary>
	/// Me looks up the player's own behaviour by its GameObject key and throws until myPlayer is
	/// set. That is why the wait in StartMatch checks gameData?.myPlayer first.
	/// </summary>
	static PlayerBehavior Me => GameLogic.currentPlayers[GameLogic.gameData.myPlayer.gameObject];
	/// <summary>
	/// Players copies the dictionary's values into a new list on each call, so a test holds a
	/// snapshot; Bots filters that snapshot.
	/// </summary>
	static List<PlayerBehavior> Players => GameLogic.currentPlayers.Values.ToList();
	static List<PlayerBehavior> Bots => Players.Where(p => p.isBot).ToList();
	/// <summary>
	/// Null while no player holds the shark role; several tests loop on it until a shark appears.
	/// </summary>
	static PlayerBehavior Shark => Players.FirstOrDefault(p => p.state.PlayerInfo.IsShark);

	/// <summary>
	/// Advances simulated time in fixed 0.05 s steps, so results do not depend on real frame
	/// timing.
	/// </summary>
	static void Run(float seconds) => EngineDriver.RunSeconds(seconds, 0.05f);

	/// <summary>
	/// Steps the engine until done holds or the time budget runs out, then asserts done with the
	/// given message. eachStep runs before every step, so a test can sample short-lived UI such as
	/// countdown texts. Example: a 1 s budget allows at most 20 steps of 0.05 s.
	/// </summary>
	static void RunUntil(Func<bool> done, float seconds, string what, Action eachStep = null)
	{
		// done is checked before each step, so a condition that already holds costs no frames.
		for (var t = 0f; t < seconds && !done(); t += 0.05f)
		{
			eachStep?.Invoke();
			EngineDriver.Step(0.05f);
		}
		// Checked once more after the loop, because the last step may be the one that made it
		// true.
		Assert.IsTrue(done(), what);
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so this tells whether a named element is
	/// showing.
	/// </summary>
	static bool Active(string name) => GameObject.Find(name) != null;

	// From the lobby (consent given, nickname "Captain", the mode's button) to a running single-player match.
	static PlayerBehavior StartMatch(string modeButton, float matchTime = 120f, Action lobby = null)
	{
		// A new id each time, so no two matches in one run log in with the same device id.
		SystemInfo.deviceUniqueIdentifier = "device-" + Guid.NewGuid().ToString("N");
		Scenes.Start();
		Prefs.SetBool("Consented", true);
		EngineDriver.RunSeconds(0.5f);
		// Seeding after the boot frames, so later draws follow the same sequence each run, as long
		// as the calls come in the same order.
		UnityEngine.Random.InitState(7);
		// The lobby hook runs after seeding and before the mode click, so flags, handlers or
		// inventory it sets are in place before Play.
		lobby?.Invoke();
		Actions.Type("NicknameField Captain");
		Actions.Click(modeButton);
		// Config edits made between the mode click and Play are what the match started by Play
		// runs with.
		Config.Match.matchTime = matchTime;
		Config.MatchMaking.randomServerChance = 2f;
		Actions.Click("PlayButton");
		// Waits up to 10 s through the countdown; the null-conditional covers the frames before
		// gameData and myPlayer exist, where Me would throw.
		RunUntil(() => GameLogic.gameData?.myPlayer != null && Me.state.CanMove, 10f, "the countdown ends");
		return Me;
	}

	// A swimmer the server spawned, moved onto the player: the engine's trigger overlap does the rest.
	static int Feed(PlayerBehavior player)
	{
		// A disabled collider raises no trigger events, so only a swimmer with an enabled collider
		// can be taken.
		RunUntil(() => GameLogic.pickUpsInScene.Values.Any(p => p.GetComponent<Collider>().enabled), 5f, "a swimmer spawns");
		var pickUp = GameLogic.pickUpsInScene.Values.First(p => p.GetComponent<Collider>().enabled);
		// Placing the swimmer on the boat and stepping 0.1 s lets the physics trigger fire and the
		// game remove it.
		pickUp.transform.position = player.transform.position;
		Run(0.1f);
		Assert.IsFalse(GameLogic.pickUpsInScene.ContainsValue(pickUp), "the swimmer is taken out everywhere");
		// The engine's overloaded equality reports a destroyed object as null, which is how
		// destruction is checked.
		Assert.IsTrue(pickUp == null, "and destroyed");
		// The score is the swimmer's own field, still readable on the destroyed object; callers
		// add it to a running total.
		return pickUp.score;
	}

	/// <summary>
	/// Builds a trigger projectile owned by shooter and moves it onto the target's shark model, so
	/// the next step registers the hit. skill and damage go onto the shot as given; tests then read
	/// shot.damage to see what the game set it to.
	/// </summary>
	static Projectile Shoot(PlayerBehavior shooter, PlayerBehavior at, bool skill = false, int damage = 0)
	{
		var shot = new GameObject("Shot", typeof(SphereCollider)).AddComponent<Projectile>();
		shot.GetComponent<SphereCollider>().isTrigger = true;
		shot.owner = shooter.entity;
		shot.isSkillBullet = skill;
		shot.damage = damage;
		// First placed 50 units above the target and stepped, so the later move onto it is a fresh
		// overlap that raises an enter event.
		shot.transform.position = at.transform.position + Vector3.up * 50f;
		EngineDriver.Step(0.05f);
		shot.transform.position = at.shark.transform.position;
		EngineDriver.Step(0.05f);
		return shot;
	}

	[Test]
	public void TheStickTurnsAndMovesTheControlledBoatAtItsSpeedAndTheCameraFollows()
	{
		var me = StartMatch("KingOfTheSeaButton");
		var start = me.transform.position;
		// Stick "1 0" points along world +x, so after turning, the boat's forward must lie within
		// 1 degree of Vector3.right.
		Actions.Stick("1 0");
		Run(1.5f);
		Assert.Less(Vector3.Angle(Vector3.right, me.transform.forward), 1f, "the boat turns to the stick's direction");
		var from = me.transform.position;
		Run(1f);
		// The distance covered in one second must equal the boat's base speed, within 0.5 units.
		Assert.AreEqual(Config.Match.boat.baseSpeed, (me.transform.position - from).magnitude, 0.5f, "at the boat's speed");
		Assert.Greater(me.transform.position.x - start.x, 50f);
		Assert.Less((GameObject.Find("CameraPivot").transform.position - me.transform.position).magnitude, 3f, "the camera follows");

		// After release, 0.2 s lets the boat settle; then its position must not change at all for
		// a full second.
		Actions.Stick("0 0");
		Run(0.2f);
		var stop = me.transform.position;
		Run(1f);
		Assert.AreEqual(stop, me.transform.position, "the gamepad's release stops the boat");
	}

	[Test]
	public void SwimmersRaiseTheBoatsScoreAndLevelAndInClassicTheFirstToEvolveBecomesTheShark()
	{
		var me = StartMatch("KingOfTheSeaButton");
		var score = Feed(me);
		Assert.AreEqual(score, me.state.PlayerInfo.PlayerScore);
		// The floating "+score" text is an instantiated clone, found by its clone name.
		Assert.AreEqual("+" + score, GameObject.Find("scoreUp(Clone)").GetComponentInChildren<TextMeshProUGUI>().text);
		Assert.AreEqual("Captain", Hud.LeaderboardPanel.Entries[0].PlayerName.text, "the leader heads the top three");
		Assert.AreEqual(score.ToString(), Hud.LeaderboardPanel.Entries[0].PlayerScore.text);
		Assert.IsTrue(me.crown.activeSelf, "and wears the crown");

		// Feeds until the level passes firstBoatEvolution; after each swimmer, the level must
		// equal the last growth threshold the running score reaches. Example: with thresholds at
		// scores 0, 10 and 25 and a score of 12, FindLastIndex gives 1.
		while (me.state.PlayerInfo.BoatLevel <= Config.Match.firstBoatEvolution)
		{
			score += Feed(me);
			Assert.AreEqual(Growth.BoatGrowth.FindLastIndex(g => score >= g.Score), me.state.PlayerInfo.BoatLevel);
		}
		// The shark switch is checked only after an extra 0.1 s, so it may come a few frames after
		// the level change.
		Run(0.1f);
		Assert.IsTrue(me.state.PlayerInfo.IsShark, "in Classic the first boat to evolve becomes the shark");
	}

	[Test]
	public void ShootingTheSharkTargetDownMakesTheShooterTheShark()
	{
		var me = StartMatch("LocalButton");
		// Bots are held still, so only the player's boat is moving while the target is shot.
		Bots.ForEach(b => b.state.CanMove = false);
		RunUntil(() => Object.FindObjectOfType<SharkTargetBehavior>() != null, 6f, "the shark target comes");
		var target = Object.FindObjectOfType<SharkTargetBehavior>();
		// Placed 60 units along +z from the player, where the boat's own bullets must hit it
		// without any stick input.
		target.transform.position = me.transform.position + new Vector3(0, 0, 60);
		RunUntil(() => me.state.PlayerInfo.IsShark, 5f, "the boat's bullets sink it");

		Assert.IsFalse(target.gameObject.activeSelf);
		Assert.AreEqual(me.state.PlayerInfo.PlayerName, GameLogic.gameData.state.SharkData.PlayerName);
		Assert.IsFalse(GameLogic.gameData.state.SharkData.IsSharkAvailable);
		// The shark data is checked as soon as the role changes; the models, scale, speed and
		// music are read after another 0.1 s.
		Run(0.1f);
		Assert.IsTrue(me.shark.activeSelf);
		Assert.IsFalse(me.ships.activeSelf);
		Assert.AreEqual(Growth.SharkGrowth[0].Size, me.shark.transform.localScale.x);
		Assert.AreEqual(Growth.SharkGrowth[0].Health, GameLogic.gameData.state.SharkData.CurrentHealth);
		Assert.AreEqual(Config.Match.shark.baseSpeed, me.movControls.currSpeed);
		Assert.IsTrue(GameLogic.sceneRefs.MusicJaws.isPlaying);
		Assert.IsFalse(GameLogic.sceneRefs.MusicHumans.isPlaying);
		var vfx = GameObject.Find("TransformVFX(Clone)");
		Assert.Less((vfx.transform.position - me.transform.position).magnitude, 5f, "the transform effect plays at the new shark");
	}

	[Test, SetCulture("de-DE")] // a phone whose numbers have a decimal comma
	public void TheSharkEatsABoatWhichDropsThreeSwimmersTheSharkGrowsAndTheBoatRespawns()
	{
		// The assignment chain in the lobby hook sets both player skills and vibration to true
		// before Play.
		var me = StartMatch("HunterButton", lobby: () => Match.usePlayerSkills = Vibrations.canVibrate = true);
		// In Hunter a bot is the shark from the start, so one must appear within a second.
		RunUntil(() => Shark != null, 1f, "a bot starts as the shark");
		var shark = Shark;
		Run(0.1f);
		Assert.IsTrue(me.actionSlider.gameObject.activeSelf, "with player skills the charge bar shows");
		Assert.IsFalse(Bots.Any(b => b.actionSlider.gameObject.activeSelf));
		// The toast must start with the shark's upper-cased nickname, a space and the localized
		// text; StartsWith allows whatever follows.
		StringAssert.StartsWith(shark.state.PlayerInfo.PlayerNickname.ToUpper() + " " + I2.Loc.ScriptLocalization.Match.Txt_HasBecomeJaws,
			Hud.AnimationHolders[UiEvents.NewJaws].GetComponentInChildren<TextMeshProUGUI>().text);
		Assert.IsTrue(Active("Arrow"), "the pointer shows the way to the far shark");

		// Moving the shark onto the player is the eat; 0.1 s of steps lets the overlap resolve.
		shark.transform.position = me.transform.position;
		Run(0.1f);
		// Time.time at the eat is the baseline for the respawn delay asserted later.
		var eatenAt = Time.time;
		Assert.IsTrue(me.state.PlayerInfo.IsDisabled, "eaten");
		CollectionAssert.Contains(MMVibrationManager.Played, HapticTypes.Failure, "the phone of the eaten player buzzes");
		Assert.IsFalse(me.ships.activeSelf);
		Assert.IsTrue(Active(UiEvents.DisabledTroll.ToString()) && Active(UiEvents.RespawnIn.ToString()));
		Assert.AreEqual(Config.Match.respawnTimer.ToString(), Hud.RespawnTimer.text);
		Assert.IsNotNull(Object.FindObjectOfType<ShipWreck>());
		Assert.AreEqual(Color.clear, me.actionSlider.mainFill.color, "and hides while sunk");
		Assert.AreEqual(Growth.BaseSharkScore, GameLogic.gameData.state.SharkData.SharkScore);
		// Two seconds let the dropped swimmers land with their colliders on; the PickUp_ key
		// filter keeps only the dropped swimmers' entries.
		Run(2f);
		var dropped = GameLogic.pickUpsInScene.Where(p => p.Key.Contains("PickUp_")).Select(p => p.Value).ToList();
		Assert.AreEqual(3, dropped.Count, "three swimmers drop where it sank");
		Assert.IsTrue(dropped.All(p => p.GetComponent<Collider>().enabled && (p.transform.position - me.transform.position).magnitude < 20f));

		// Any bot other than the shark serves as the second victim.
		var victim = Bots.First(b => b != shark);
		shark.transform.position = victim.transform.position;
		Run(0.1f);
		Assert.IsTrue(victim.state.PlayerInfo.IsDisabled);
		// Two boats eaten bring shark level 1, so size and health switch to the second SharkGrowth
		// entry.
		Assert.AreEqual(1, GameLogic.gameData.state.SharkData.SharkLevel, "two boats reach the next shark level");
		Assert.AreEqual(Growth.SharkGrowth[1].Size, shark.shark.transform.localScale.x, "the shark grows");
		Assert.AreEqual(Growth.SharkGrowth[1].Health, GameLogic.gameData.state.SharkData.CurrentHealth);
		// The victim is then made the first shark and sent far off, so it stays clear of the
		// player's boat during the countdown.
		victim.SetFirstShark();
		victim.transform.position = new Vector3(2000, 0, 2000);

		var countdown = new List<string>();
		// The wait is at most respawnTimer seconds. eachStep records each distinct timer text in
		// order, so a skipped or repeated second shows in the list.
		RunUntil(() => !me.state.PlayerInfo.IsDisabled, Config.Match.respawnTimer, "the boat comes back after the respawn time",
			() => { if (countdown.LastOrDefault() != Hud.RespawnTimer.text) countdown.Add(Hud.RespawnTimer.text); });
		// The respawn must come within 0.2 s of respawnTimer after the eat; the expected list
		// below implies a 3 s timer.
		Assert.AreEqual(Config.Match.respawnTimer, Time.time - eatenAt, 0.2f);
		CollectionAssert.AreEqual(new[] { "3", "2", "1" }, countdown, "the HUD counts it down");
		Assert.IsTrue(me.ships.activeSelf);
		Assert.AreEqual(me.actionSlider.boatColor, me.actionSlider.mainFill.color);

		Assert.IsFalse(victim.state.PlayerInfo.IsDisabled, "a sunk boat made the shark comes back at once");
		Assert.IsTrue(victim.shark.activeSelf && !victim.ships.activeSelf && !victim.fisherman.activeSelf, "as the shark");
		Assert.AreEqual(Config.Match.shark.baseSpeed, victim.movControls.currSpeed, "and speed");

		// Three swimmers get explicit ids a, b and c and a target 10 units up; after 2 s, each
		// must be within 2.5 of height 10.
		me.pickupDropper.SpawnPickups(Enumerable.Repeat(new Vector3(0, 10, 0), 3).ToList(), new[] { "a", "b", "c" });
		Run(2f);
		Assert.IsTrue(new[] { "a", "b", "c" }.All(id => Mathf.Abs(GameLogic.pickUpsInScene[id].transform.position.y - 10f) < 2.5f), "swimmers land on a raised target");
	}

	[Test]
	public void TheBonusBoatSailsFromItsNearestWaypointOnAndABoatReachingItScoresIt()
	{
		var me = StartMatch("KingOfTheSeaButton");
		// The bonus boat may take most of the 120 s match to appear, hence the 115 s budget.
		RunUntil(() => Object.FindObjectOfType<BonusBoatBehavior>() != null, 115f, "the bonus boat comes");
		var bonus = Object.FindObjectOfType<BonusBoatBehavior>();
		var nodes = GameLogic.sceneRefs.BonusBoatWaypoints.GetComponentsInChildren<WaypointsNode>();
		// Sorting by squared distance picks the same nearest node as sorting by distance, without
		// a square root.
		Assert.AreSame(nodes.OrderBy(n => (n.transform.position - bonus.transform.position).sqrMagnitude).First(), bonus.CurrentNode, "it heads for the nearest waypoint");
		var first = bonus.CurrentNode;
		// The boat must move on to a different node within 30 s.
		RunUntil(() => bonus.CurrentNode != first, 30f, "and on from there");

		var score = me.state.PlayerInfo.PlayerScore;
		me.transform.position = bonus.transform.position;
		Run(0.1f);
		// Reaching the bonus boat destroys it; its Score field is then read from the destroyed
		// object.
		Assert.IsTrue(bonus == null);
		Assert.AreEqual(score + bonus.Score, me.state.PlayerInfo.PlayerScore);
	}

	[Test]
	public void TheClockAnnouncesTheLastMinuteHalfMinuteAndTenSecondsThenCountsDownTheLastFive()
	{
		// A 62 s match reaches the one-minute mark 2 s in, so all four announcements fall inside
		// the 65 s budget.
		StartMatch("KingOfTheSeaButton", 62f);
		var toasts = new[] { UiEvents.MinuteLeft, UiEvents.HalfMinuteLeft, UiEvents.TenLeft, UiEvents.FinalTimer };
		var shown = new List<UiEvents>();
		var last = new List<string>();
		RunUntil(() => GameLogic.gameData.IsGameOver, 65f, "the clock runs out", () =>
		{
			// Each step adds any toast that is showing and not yet recorded, so shown keeps the
			// order of first appearance.
			shown.AddRange(toasts.Where(e => Hud.AnimationHolders[e].activeSelf && !shown.Contains(e)));
			// Searching inactive children finds the text even while the final timer is hidden; it
			// is recorded only while shown and when it differs from the last entry.
			var text = Hud.AnimationHolders[UiEvents.FinalTimer].GetComponentInChildren<TextMeshProUGUI>(true).text;
			if (Hud.AnimationHolders[UiEvents.FinalTimer].activeSelf && last.LastOrDefault() != text) last.Add(text);
		});
		CollectionAssert.AreEqual(toasts, shown);
		CollectionAssert.AreEqual(new[] { "5", "4", "3", "2", "1" }, last);
	}

	[Test]
	public void BotsSailOnTheirOwn()
	{
		var me = StartMatch("KingOfTheSeaButton");
		// Start positions are keyed by player and taken right after the countdown.
		var start = Players.ToDictionary(p => p, p => p.transform.position);
		Run(3f);
		Assert.AreEqual(7, Bots.Count);
		Assert.IsTrue(Bots.All(b => (b.transform.position - start[b]).magnitude > 50f), "every bot sails");
		// Exact equality: without stick input the player's boat must not move at all.
		Assert.AreEqual(start[me], me.transform.position, "the player's boat waits for the stick");
	}

	[Test]
	public void ASharkThatWinsGetsItsToastAndAchievementAndTheRewardedAdMultipliesItsXp()
	{
		var achieved = new List<AchievementId>();
		// The handler is attached in the lobby hook, so it is in place before the match whose end
		// completes the achievement.
		var me = StartMatch("JawsButton", 8f, () => AchievementTracker.AchievementCompleted += (id, _) => achieved.Add(id));
		Run(0.1f);
		Assert.IsTrue(me.state.PlayerInfo.IsShark, "in Jaws the player is the shark");
		// Moving onto the first bot makes the shark eat a boat before the 8 s clock runs out.
		me.transform.position = Bots[0].transform.position;
		RunUntil(() => Active("Continue"), 15f, "the match ends");

		Assert.IsTrue(Active("WinShark"));
		Assert.AreEqual(1, Service.Progress.FirstPlaceWins.Value);
		CollectionAssert.Contains(achieved, AchievementId.FinishFirst);
		// First place's placement points are the experience before the ad; after the ad,
		// experience must equal that times rewardedScoreMult.
		var xp = Assets.Placements.placementPoints[0];
		Assert.IsTrue(PlayFab.PlayFabBackend.Events.Any(e => e.EventName == "MatchEnded"));

		Actions.Click("WatchAdButton");
		Run(0.5f);
		Assert.AreEqual(xp * Config.Progression.rewardedScoreMult, Service.Progress.Experience.Value, "the ad multiplies the winnings");

		var interstitials = 0;
		// The counter is attached only now, so only ads opened after Continue count.
		IronSourceEvents.onInterstitialAdOpenedEvent += () => interstitials++;
		Actions.Click("Continue");
		Run(0.5f);
		Assert.AreEqual(1, interstitials, "an interstitial follows the match");
	}

	[Test]
	public void NoAdsBoughtSkipsTheInterstitialAndALoserGetsTimesUp()
	{
		StartMatch("KingOfTheSeaButton", 6f, () => Progress.AddInventoryItem(Progress.NoAdsItemId));
		// Feeding a bot gives it the lead, so the player loses and gets the times-up screen.
		Feed(Bots[0]);
		var interstitials = 0;
		IronSourceEvents.onInterstitialAdOpenedEvent += () => interstitials++;
		RunUntil(() => Active("Continue"), 10f, "the match ends");
		Assert.IsTrue(Active("TimesUp"));
		Assert.IsFalse(Active("WinBoat") || Active("WinShark"));

		Actions.Click("Continue");
		Run(0.5f);
		Assert.AreEqual(0, interstitials);
	}

	[Test]
	public void BoatModelsSpeedAndRadarFollowTheEvolutionThresholds()
	{
		var me = StartMatch("KingOfTheSeaButton");
		// Sets each level directly instead of feeding, and gives each one a 0.05 s step to take
		// effect.
		for (var level = 1; level < Growth.BoatGrowth.Count; level++)
		{
			me.state.PlayerInfo.BoatLevel = level;
			Run(0.05f);
			// Evolution 1 lasts up to firstBoatEvolution, 2 up to secondBoatEvolution, and 3
			// beyond. Example: with thresholds 3 and 6, level 4 gives evolution 2 and the second
			// model.
			var evo = level <= Config.Match.firstBoatEvolution ? 1 : level <= Config.Match.secondBoatEvolution ? 2 : 3;
			var model = new[] { me.baseBoat, me.secondBoat, me.thirdBoat }[evo - 1];
			Assert.AreSame(model, me.currentBoat, "level " + level);
			// Exactly one of the three models may be active.
			Assert.IsTrue(new[] { me.baseBoat, me.secondBoat, me.thirdBoat }.All(b => b.activeSelf == (b == model)));
			Assert.AreEqual(evo, me.radar.evo);
			Assert.AreEqual(evo == 1, me.fisherman.activeSelf);
			Assert.AreEqual(Growth.BoatGrowth[level].Size, me.ships.transform.localScale.x);
			// Speed grows linearly: baseSpeed plus speedIncreasePerLevel times the level.
			Assert.AreEqual(Config.Match.boat.baseSpeed + Config.Match.boat.speedIncreasePerLevel * level, me.movControls.currSpeed);
		}
	}

	[Test]
	public void BulletsTakeTheSharksHealthByTheBoatsLevelAndTheKillShotMakesTheShooterTheShark()
	{
		var me = StartMatch("KingOfTheSeaButton");
		while (Shark == null) Feed(Bots[0]);
		var shark = Shark;
		// The shark is sent far away so nothing reaches it while the shots are staged.
		shark.transform.position = new Vector3(2000, 0, 2000);
		var data = GameLogic.gameData.state.SharkData;
		var max = Growth.SharkGrowth[0].Health;
		// Three levels are used: the lowest, the first of the second evolution and the highest in
		// BoatGrowth.
		foreach (var level in new[] { 0, Config.Match.firstBoatEvolution + 1, Growth.BoatGrowth.Count - 1 })
		{
			me.state.PlayerInfo.BoatLevel = level;
			// Health is taken before each shot, which must remove exactly the damage the game
			// wrote onto it for that level.
			var health = data.CurrentHealth;
			var shot = Shoot(me, shark);
			Assert.AreEqual(Growth.BoatGrowth[level].Damage, shot.damage);
			Assert.AreEqual(Growth.BoatGrowth[level].bulletSpeed, shot.speed);
			Assert.AreEqual(health - shot.damage, data.CurrentHealth, "level " + level);
			Assert.IsTrue(shot == null, "the bullet is spent");
			Run(0.05f);
			// The bar shows current health over level 0's maximum and is checked one step later.
			Assert.AreEqual((float)data.CurrentHealth / max, shark.healthBar.value, 1e-4f, "the shark's health bar");
		}

		// A bare projectile is used only to measure flight. After its first step, its z gain over
		// 0.5 s must be speed × 0.5, within 0.01.
		var bullet = new GameObject("Bullet").AddComponent<Projectile>();
		bullet.owner = me.entity;
		EngineDriver.Step(0.05f);
		var z = bullet.transform.position.z;
		Run(0.5f);
		Assert.AreEqual(bullet.speed * 0.5f, bullet.transform.position.z - z, 0.01f, "bullets fly at their level's speed whatever the frame rate");

		me.state.PlayerInfo.BoatLevel = 2;
		var left = data.CurrentHealth;
		// At level 2, a skill shot given the remaining health comes out at three times that.
		// Example: 40 health left gives a damage of 120.
		Assert.AreEqual(3 * left, Shoot(me, shark, true, left).damage, "a skill bullet's damage is multiplied by the level");
		Assert.IsTrue(shark.state.PlayerInfo.IsDisabled, "the kill shot sinks the shark");
		Assert.IsTrue(me.state.PlayerInfo.IsShark, "and makes the shooter the shark");
		Assert.AreEqual(Growth.BaseBoatScore, me.state.PlayerInfo.PlayerScore);
		// The kill-shot toast is a clone found by name and must start with "+" and the base boat
		// score.
		StringAssert.StartsWith("+" + Growth.BaseBoatScore, GameObject.Find("KillShot(Clone)").GetComponentInChildren<TextMeshProUGUI>().text, "the kill shot's toast");
		Run(0.1f);
		Assert.IsFalse(shark.state.PlayerInfo.IsShark);
		Assert.AreEqual(me.state.PlayerInfo.PlayerName, data.PlayerName);

		// Integer math gives four fifths of the health; for example, 100 gives 80. The shot must
		// leave the player's bar near 0.2 and bring up the blood overlay.
		Shoot(Bots.First(b => b != shark), me, true, data.CurrentHealth * 4 / 5);
		Run(0.1f);
		Assert.AreEqual(0.2f, me.healthBar.value, 0.01f);
		Assert.Greater(Hud.Blood.GetComponent<CanvasGroup>().alpha, 0.3f, "blood shows when the player's shark is low");
	}

	[Test]
	public void ASunkJawsPlayerComesBackAsTheOneSharkAndEatsBoats()
	{
		var me = StartMatch("JawsButton");
		Run(0.1f);
		// A bot's skill shot with the full current health as damage sinks the player's shark.
		Shoot(Bots[0], me, true, GameLogic.gameData.state.SharkData.CurrentHealth);
		Assert.IsTrue(me.state.PlayerInfo.IsDisabled, "sunk");
		RunUntil(() => !me.state.PlayerInfo.IsDisabled, Config.Match.respawnTimer + 1f, "back after the respawn time");
		Run(0.1f);
		// Across all players exactly one is the shark, and it is the player.
		CollectionAssert.AreEqual(new[] { me }, Players.Where(p => p.state.PlayerInfo.IsShark), "the boats see one shark");
		CollectionAssert.AreEqual(new[] { me }, Players.Where(p => p.shark.activeSelf), "shown as the shark");
		Assert.IsFalse(me.ships.activeSelf);
		var boat = Bots.First(b => !b.state.PlayerInfo.IsDisabled);
		me.transform.position = boat.transform.position;
		Run(0.1f);
		Assert.IsTrue(boat.state.PlayerInfo.IsDisabled, "it eats boats");
	}

	[Test]
	public void TheSharksLeaderboardRowShowsTheJawsMarkerWhichMovesToTheNextShark()
	{
		var me = StartMatch("KingOfTheSeaButton");
		while (!me.state.PlayerInfo.IsShark) Feed(me);
		Run(0.1f);
		// The same three row objects are read again after the hand-off.
		var rows = Hud.LeaderboardPanel.Entries.Take(3).ToList();
		Assert.IsTrue(rows[0].PlayerName.text == "Captain" && rows[0].JawsIndicator.gameObject.activeSelf);
		var bot = Bots[0];
		Shoot(bot, me, true, GameLogic.gameData.state.SharkData.CurrentHealth);
		Run(0.1f);
		// Exactly one row shows the marker, and it carries the bot's nickname.
		CollectionAssert.AreEqual(new[] { bot.state.PlayerInfo.PlayerNickname }, rows.Where(r => r.JawsIndicator.gameObject.activeSelf).Select(r => r.PlayerName.text));
	}

	[Test]
	public void SelectPickUpDrawsByWeightAmongThePickUpsWhoseWindowHoldsTheElapsedTime()
	{
		StartMatch("KingOfTheSeaButton");
		var container = GameLogic.sceneRefs.PrefabContainer;
		var ids = container.PickUps.Values.Select(p => p.GetComponent<PickUpID>()).ToList();
		foreach (var elapsed in new[] { 0, 90, 180 })
		{
			// A pickup is open when elapsed lies within its spawnWindow, both ends included.
			var open = ids.Where(p => elapsed >= p.spawnWindow.x && elapsed <= p.spawnWindow.y).ToList();
			// SelectPickUp gets 180 and the time remaining; at elapsed 90, that is 180 and 90.
			// 4000 draws per point let each share be checked to within 0.03.
			var draws = Enumerable.Range(0, 4000).Select(_ => container.SelectPickUp(180, 180 - elapsed)).ToList();
			foreach (var p in ids)
			{
				// The expected share is the pickup's weight over the open pickups' total, and
				// closed pickups must never be drawn. Example: open weights 3 and 1 give 0.75 and
				// 0.25.
				var share = open.Contains(p) ? (float)p.spawnWeight / open.Sum(o => o.spawnWeight) : 0f;
				Assert.AreEqual(share, draws.Count(d => d == p.name) / 4000f, 0.03f, p.name + " at " + elapsed);
			}
		}
		Assert.IsTrue(ids.Any(p => p.spawnWindow.x > 0), "some pickups only come later");
		// A remaining time of −1 means an elapsed time of 181; the empty string is the answer when
		// no window holds it.
		Assert.AreEqual("", container.SelectPickUp(180, -1), "none past every window");
	}

	[Test]
	public void SeatsStartAroundTheSpawnCenterAndSwimmersSpawnInsideTheRings()
	{
		var me = StartMatch("KingOfTheSeaButton");
		var center = GameLogic.sceneRefs.GameStartCenter;
		// The seat index is the number after the underscore in the player's name, counted from
		// one. Example: a name ending in _3 takes seats[2].
		var seats = center.RadialSpawnLocations(GameMode.Classic);
		foreach (var p in Players)
			Assert.AreEqual(seats[int.Parse(p.state.PlayerInfo.PlayerName.Split('_')[1]) - 1], p.startPos);
		Assert.AreEqual(me.startPos, me.transform.position);
		Assert.AreEqual(8, seats.Distinct().Count());
		// Every seat must lie at the first seat's distance from the centre, within 0.01.
		var radius = (seats[0] - center.transform.position).magnitude;
		Assert.IsTrue(seats.All(s => Mathf.Abs((s - center.transform.position).magnitude - radius) < 0.01f), "on one circle");
		Assert.AreEqual(center.transform.position, center.RadialSpawnLocations(GameMode.SharkOnly)[0], "the Jaws host starts in the middle");

		// 15 s of spawning; destroyed entries compare equal to null and are filtered out.
		Run(15f);
		var spawned = Object.FindObjectOfType<ServerCallbacks>().spawnedPickups.Where(p => p != null).ToList();
		Assert.Greater(spawned.Count, 3);
		// A new SpawnZoneInfo gives the default outer limit; every swimmer must sit at height 0
		// and within that distance of the world origin.
		var outer = new SpawnZoneInfo().outerLimits.y;
		Assert.IsTrue(spawned.All(p => p.transform.position.y == 0 && p.transform.position.magnitude <= outer));
	}

	[Test]
	public void AnAccomplishedPlayersBotsHeadStraightForTheSwimmersTheirRadarFinds()
	{
		// The experience is set in the lobby hook, so it is in place before Play.
		StartMatch("KingOfTheSeaButton", lobby: () => Service.Progress.Experience.Value = 1000);
		var bot = Bots[0];
		RunUntil(() => GameLogic.pickUpsInScene.Count > 0, 5f, "a swimmer spawns");
		var swimmer = GameLogic.pickUpsInScene.Values.First();
		// The swimmer is placed 40 units to the bot's right, off its heading, so collecting it
		// within 4 s means the bot turned toward it.
		swimmer.transform.position = bot.transform.position + bot.transform.right * 40f;
		RunUntil(() => swimmer == null, 4f, "the bot collects it");
		Assert.Greater(bot.state.PlayerInfo.PlayerScore, 0);
	}
}
