/*
 * Checks the services layer: boot, backend login and data sync, analytics events, retention
 * logging, push token, achievements, reward amounts and the store. SetUp boots the scenes with a
 * new device id and steps two frames. Each test then advances time through EngineDriver and reads
 * the recorded backend state from PlayFabBackend. Backend calls answer on a following frame, so
 * most calls are followed by one EngineDriver.Step. Two tests also sleep the thread between frames
 * while waiting for work that does not finish on the frame loop alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using CALDEZO.IO;
using Helpshift;
using NUnit.Framework;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class ServicesTests
{
	[SetUp]
	public void SetUp()
	{
		// A new id for every test, so each Login uses an id no other test has used.
		SystemInfo.deviceUniqueIdentifier = "device-" + Guid.NewGuid().ToString("N");
		Scenes.Start();
		// Tests read Service right after these two frames, so the boot must have filled it by
		// then.
		EngineDriver.RunFrames(2);
	}

	static LoginResult Login()
	{
		LoginResult result = null;
		// The error callback fails the test with the backend's report; a result still missing
		// after one step fails it too.
		Account.LoginWithDeviceId(r => result = r, e => Assert.Fail(e.GenerateErrorReport()));
		EngineDriver.Step();
		Assert.IsNotNull(result, "the backend answers on the next frame");
		return result;
	}

	static List<string> EventNames => PlayFabBackend.Events.Select(e => e.EventName).ToList();

	[Test]
	public void BootFillsEveryServiceOnAKeptServicesObjectAndQuittingLogsOutOfSupport()
	{
		// Every static property of Service must hold a component parented under an object named
		// Services.
		foreach (var property in typeof(Service).GetProperties())
		{
			var service = property.GetValue(null) as Component;
			Assert.IsTrue(service != null, property.Name);
			Assert.AreEqual("Services", service.transform.parent.name, property.Name);
		}
		Assert.IsTrue(GameObject.Find("ServicesInitializer") == null, "the initializer removes itself");
		var progress = Service.Progress;
		// After 0.3 s the boot has moved on to the legal notice scene, and the same Progress
		// instance must still be there.
		EngineDriver.RunSeconds(0.3f);
		Assert.AreEqual(Scenes.LegalNotice, SceneManager.GetActiveScene().name);
		Assert.IsTrue(Service.Progress != null && Service.Progress == progress, "services outlive the boot scene");
		var helpshift = HelpshiftSdk.getInstance();
		Assert.IsTrue(helpshift.Installed);
		helpshift.login(new HelpshiftUser.Builder(SystemInfo.deviceUniqueIdentifier, "").build());
		// Sends OnApplicationQuit the way the engine does on exit.
		EngineDriver.SendApplicationMessage("OnApplicationQuit");
		Assert.IsNull(helpshift.User, "quitting logs out of support");
	}

	[Test]
	public void FirstLoginUploadsTheProgressAndAReinstallGetsItBack()
	{
		// These prefs describe a device that already has progress; the half second of frames runs
		// the lobby's login, which must upload them.
		Prefs.SetBool("Consented", true);
		Prefs.SetInt("Experience", 77);
		Prefs.SetBool("CompletedFirstLogin", true);
		Prefs.SetString("Nickname", "Tester");
		EngineDriver.RunSeconds(0.5f);
		// The grant gets one step to reach the account's inventory.
		Service.Purchasing.GrantItem(Progress.NoAdsItemId, true);
		EngineDriver.Step();
		var account = PlayFabBackend.Players[Account.playerID];
		Assert.AreEqual("77", account.Data["Experience"].Value, "the lobby's login sends the device's progress up");
		Assert.AreEqual("Tester", account.Data["Nickname"].Value);
		Assert.AreEqual(Progress.NoAdsItemId, account.Inventory.Single().ItemId);

		// A reinstall: the prefs are gone and the new session's lobby logs in again.
		PlayerPrefs.DeleteAll();
		// Clearing isLoggedIn and reloading the menu makes the lobby log in again with the same
		// device id, now with empty prefs.
		Account.isLoggedIn = false;
		SceneManager.LoadScene(Scenes.Menu);
		EngineDriver.RunSeconds(0.5f);
		Assert.AreEqual(77, Service.Progress.Experience.Value);
		Assert.AreEqual(77, Prefs.GetInt("Experience"));
		Assert.AreEqual("Tester", Prefs.GetString("Nickname"));
		Assert.IsTrue(Progress.PurchasedNoAds, "the account's inventory is the authority");
	}

	[Test]
	public void MergeKeepsTheHigherExperienceAndTheDevicesNickname()
	{
		Prefs.SetBool("CompletedFirstLogin", true);
		Prefs.SetInt("Experience", 300);
		Prefs.SetString("Nickname", "Local");
		// InitializeGameData loads the prefs before the merge. The remote record has lower
		// experience and another nickname, and the local values must win both.
		Service.Progress.InitializeGameData();
		Service.Progress.MergePrefsAndPlayFab(new Dictionary<string, UserDataRecord>
		{
			{ "Experience", new UserDataRecord { Value = "120" } }, { "Nickname", new UserDataRecord { Value = "Remote" } }
		});
		Assert.AreEqual(300, Service.Progress.Experience.Value);
		Assert.AreEqual("Local", Prefs.GetString("Nickname"));
	}

	[Test]
	public void ABTestingAsksForTheKeyItIsGiven()
	{
		// Two title data keys are stored; only the asked-for key's value may come back.
		PlayFabBackend.TitleData["UsePlayerSkills"] = "true";
		PlayFabBackend.TitleData["ShowBannerAds"] = "false";
		Login();
		ExecuteCloudScriptResult result = null;
		Account.GetABTestingData("UsePlayerSkills", r => result = r, e => Assert.Fail(e.GenerateErrorReport()));
		EngineDriver.Step();
		Assert.IsNull(result.Error);
		Assert.AreEqual("true", result.FunctionResult);
	}

	[Test]
	public void EventsBeforeLoginAreDroppedAndLaterOnesWritten()
	{
		// The load time is kept in prefs as text and must arrive as the float 2.5 in the first
		// event after login.
		Prefs.SetString("InitialLoadTime", "2.5");
		// Before login the event is dropped, not queued: after the login only the load-time event
		// and the second EnteredStore appear.
		Analytics.Lobby.EnteredStore();
		EngineDriver.Step();
		CollectionAssert.IsEmpty(PlayFabBackend.Events);

		var login = Login();
		Analytics.Lobby.EnteredStore();
		EngineDriver.Step();
		CollectionAssert.AreEqual(new[] { "LobbyLoadTime", "EnteredStore" }, EventNames);
		Assert.AreEqual(2.5f, PlayFabBackend.Events[0].Body["LoadTime"]);
		// Every event carries the logged-in player's id.
		Assert.IsTrue(PlayFabBackend.Events.All(e => e.PlayFabId == login.PlayFabId));
	}

	[Test]
	public void RetentionFunnelStoresTheFirstLoginAndResumesAtTheNextPoint()
	{
		var login = Login();
		Service.Analytics.CommenceInitialRetentionLogs();
		EngineDriver.Step();
		// The first login's stamp is written to the account's data and must lie within 5 s of now.
		var stamp = PlayFabBackend.Players[login.PlayFabId].Data["FirstLoginTimeStamp"].Value;
		Assert.That(DateTime.UtcNow - DateTime.Parse(stamp), Is.LessThan(TimeSpan.FromSeconds(5)));

		// Resumed 119.5 s after the first login, the points at 30, 60 and 90 s are past: the next is number 3, at 120 s
		// by the clock, logged at the first of the funnel's once-a-second polls after it.
		var earlier = DateTime.UtcNow.AddSeconds(-119.5).ToString("yyyy-MM-dd HH:mm:ss.fff");
		Service.Analytics.InitialRetentionContinue(new Dictionary<string, UserDataRecord> { { "FirstLoginTimeStamp", new UserDataRecord { Value = earlier } } });
		List<PlayFabBackend.PlayerEvent> Logged() => PlayFabBackend.Events.Where(e => e.EventName == "InitialRetentionLogEvent").ToList();
		// Up to 60 rounds of one simulated second each; the short real sleep lets work off the
		// frame loop run in between.
		for (int i = 0; i < 60 && Logged().Count == 0; i++)
		{
			Thread.Sleep(50);
			EngineDriver.RunSeconds(1f);
		}
		var logged = Logged();
		// Exactly one event: the funnel logs point 3 once and no earlier point.
		Assert.AreEqual(1, logged.Count);
		Assert.AreEqual(3, logged[0].Body["FunnelCount"]);
	}

	[Test]
	public void PushTokenIsRegisteredOnceTheAccountLogsIn()
	{
		// Messaging subscribes to the token from a task continuation; the token is handed over on a frame after that.
		var pushToken = typeof(Messaging).GetField("pushToken", BindingFlags.Instance | BindingFlags.NonPublic);
		string token = null;
		// Up to 300 rounds of a 10 ms sleep and one frame, each reading the private field by
		// reflection.
		for (int i = 0; i < 300 && token == null; i++)
		{
			Thread.Sleep(10);
			EngineDriver.Step();
			token = (string)pushToken.GetValue(Service.Messaging);
		}
		Assert.IsNotNull(token, "the token came before the login");
		// The token exists before login, so it must be registered by the login and the one step
		// after it.
		var login = Login();
		EngineDriver.Step();
		Assert.AreEqual(token, PlayFabBackend.Players[login.PlayFabId].PushToken);
	}

	[Test]
	public void AReachedAchievementGrantsItsRewardOnce()
	{
		var completed = new List<(AchievementId, float)>();
		AchievementTracker.AchievementCompleted += (id, duration) => completed.Add((id, duration));
		var login = Login();
		var tracker = Service.AchievementTracker;

		// With no first-place win yet, registering completes nothing.
		tracker.RegisterAchievement(AchievementId.FinishFirst);
		CollectionAssert.IsEmpty(completed, "no win yet");

		Service.Progress.FirstPlaceWins.Value++;
		// Registered twice after the win, yet completion fires once, with 3 as its second
		// argument.
		tracker.RegisterAchievement(AchievementId.FinishFirst);
		tracker.RegisterAchievement(AchievementId.FinishFirst);
		EngineDriver.Step();
		CollectionAssert.AreEqual(new[] { (AchievementId.FinishFirst, 3f) }, completed);
		// The reward item must land both in the local inventory and on the backend account, as its
		// only item.
		Assert.IsTrue(Progress.InventoryIds.Contains("03454_sharkskin02_scarred_tier01"));
		Assert.AreEqual("03454_sharkskin02_scarred_tier01", PlayFabBackend.Players[login.PlayFabId].Inventory.Single().ItemId);
		Assert.AreEqual("FinishFirst", PlayFabBackend.Events.Single(e => e.EventName == "AchievementUnlocked").Body["achievementName"]);
	}

	[Test]
	public void RewardsFollowTheirMode()
	{
		var manager = Service.RewardedAdManager;
		var progression = manager.gameConfig.gameData.Progression;
		// MultiplyWinnings returns only the extra over the original gain. Example: with a
		// multiplier of 3, 100 gives 200.
		PlayerPrefs.SetInt("LastSPGained", 100);
		Assert.AreEqual(100 * progression.rewardedScoreMult - 100, manager.GetReward(RewardMode.MultiplyWinnings));
		Assert.AreEqual(manager.jawsModePrize, manager.GetReward(RewardMode.JawsModePrize));
		Assert.AreEqual(progression.rewardedAdSPReward, manager.GetReward(RewardMode.BoatModePrize));
		var amounts = manager.weightedPrizes.Select(p => (float)p.amount).ToList();
		// 50 random draws must each be one of the weighted prizes' amounts.
		for (int i = 0; i < 50; i++) CollectionAssert.Contains(amounts, manager.GetReward(RewardMode.RandomRange));
		manager.weightedPrizes.Clear();
		// An empty prize list gives 0.
		Assert.AreEqual(0, manager.GetReward(RewardMode.RandomRange));
	}

	[Test]
	public void TheStoreStartsAndGrantsAPaidPurchaseInTheEditorWithoutValidation()
	{
		var purchasing = Service.Purchasing;
		purchasing.InitializePurchasing();
		EngineDriver.Step();
		Assert.IsTrue(purchasing.IsInitialized());

		int granted = 0;
		purchasing.PurchaseGranted += () => granted++;
		// Set before the click so that the purchase completes as paid.
		StoreStandIn.PaysPurchases = true;
		purchasing.OnPurchaseClicked(Progress.NoAdsItemId);
		EngineDriver.Step();
		Assert.AreEqual(1, granted);
		// One grant event and the no-ads flag must follow a single step.
		Assert.IsTrue(Progress.PurchasedNoAds);
	}
}
