/*
 * End-to-end lobby tests that start the game's scenes, drive the UI by GameObject name through
 * Actions, and advance simulated time with EngineDriver before asserting on what is visible, on
 * prefs, on the backend and on the services. StartLobby brings a returning player to the menu
 * scene logged in; its callback runs before any time passes, so a test can seed prefs, the device
 * or backend players first. Click, Escape and Swipe each advance time after the input so the UI
 * reacts before the next assertion. ReloadLobby builds a fresh lobby to check what it restores and
 * that the previous lobby's event handlers are released.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CALDEZO.IO;
using NUnit.Framework;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyTests
{
	const string Mecha = "03454_sharkskin01_mecha_tier01", Motor = "03454_boatskin01_motor_tier01";

	/// <summary>
	/// Each test gets a new random device id; format "N" gives 32 hex digits without hyphens.
	/// </summary>
	[SetUp]
	public void SetUp() => SystemInfo.deviceUniqueIdentifier = "device-" + Guid.NewGuid().ToString("N");

	// A returning player's start (consent stored) up to the lobby, logged in.
	static void StartLobby(Action before = null, string prefsFile = null)
	{
		// Two starts given the same prefs file share saved state, which the restart test relies
		// on.
		Scenes.Start(prefsFile);
		Prefs.SetBool("Consented", true);
		before?.Invoke();
		// One second must bring the game to the menu scene and a login, or the start fails here.
		EngineDriver.RunSeconds(1f);
		Assert.AreEqual(Scenes.Menu, SceneManager.GetActiveScene().name);
		Assert.IsTrue(Account.isLoggedIn);
	}

	static void ReloadLobby()
	{
		// Loading the menu scene destroys the current lobby's objects; the new lobby then gets
		// half a second to set up.
		SceneManager.LoadScene(Scenes.Menu);
		EngineDriver.RunSeconds(0.5f);
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so Visible means active in the hierarchy.
	/// </summary>
	static bool Visible(string name) => GameObject.Find(name) != null;
	/// <summary>
	/// A missing object fails with its name instead of a NullReferenceException.
	/// </summary>
	static T Get<T>(string name) where T : Component => (GameObject.Find(name) ?? throw new AssertionException(name + " is not visible")).GetComponent<T>();
	static string Text(string name) => Get<TMP_Text>(name).text;
	static string Sprite(string name) => Get<Image>(name).sprite.name;
	static string Message => Visible("MessagePanel") ? Text("Message") : null;

	static void Click(string name, float seconds = 0.1f)
	{
		// 0.1 seconds by default; purchase clicks pass 0.5.
		Actions.Click(name);
		EngineDriver.RunSeconds(seconds);
	}

	static void Escape()
	{
		Actions.Press(KeyCode.Escape);
		EngineDriver.RunFrames(2);
	}

	/// <summary>
	/// Negative dx moves to the next skin and positive dx back, one skin per swipe.
	/// </summary>
	static void Swipe(string carousel, float dx)
	{
		Actions.Drag(carousel + " " + dx);
		EngineDriver.RunFrames(2);
	}

	/// <summary>
	/// Opens the skins shop and swipes left the given number of times, e.g. 1 shows the carousel's
	/// second skin.
	/// </summary>
	static void OpenShopAt(string carousel, int swipes)
	{
		Click("SkinsButton");
		for (var i = 0; i < swipes; i++) Swipe(carousel, -200);
	}

	[Test]
	public void ShopShowsOwnedAndLockedSkinsAndSavesTheSelection()
	{
		StartLobby();
		// Granted before the shop opens, so Mecha Jaws shows as owned.
		Progress.AddInventoryItem(Mecha);
		Click("SkinsButton");
		Assert.AreEqual("Jaws", Text("SharkName"));
		Assert.IsTrue(Visible("SharkOwned"));
		Assert.AreEqual("Selected", Sprite("SharkSelected"));

		Swipe("SharkCarousel", -200);
		Assert.AreEqual("Mecha Jaws", Text("SharkName"));
		Assert.IsTrue(Visible("SharkOwned"));
		Assert.IsFalse(Visible("BuySharkButton"));
		Assert.AreEqual("NotSelected", Sprite("SharkSelected"));
		Click("SelectButton");
		Assert.AreEqual("MechaJaws", PlayerPrefs.GetString("SelectedSharkSkin"));
		Assert.AreEqual("Selected", Sprite("SharkSelected"));
		Assert.IsTrue(Visible("World/InitialGeometry/MechaJaws"), "the lobby shows the selected shark");
		Assert.IsFalse(Visible("World/InitialGeometry/Jaws"));

		// The next one is locked: it has a price, and the achievement that unlocks it is named.
		Swipe("SharkCarousel", -200);
		Assert.AreEqual("Battle Scarred", Text("SharkName"));
		Assert.IsFalse(Visible("SharkOwned"));
		Assert.AreEqual("$0.99", Text("SharkPrice"));
		Assert.AreEqual("Win a match as the shark", Text("SharkRequirementText"));
		Click("SelectButton");
		Assert.AreEqual("MechaJaws", PlayerPrefs.GetString("SelectedSharkSkin"), "a locked skin is not selected");
		Assert.AreEqual("RedFishingBoat", PlayerPrefs.GetString("SelectedBoatSkin"));

		// A swipe moves one skin whatever its length, back to the right, and stops at the ends.
		Swipe("SharkCarousel", 900);
		Swipe("SharkCarousel", 900);
		Swipe("SharkCarousel", 900);
		Assert.AreEqual("Jaws", Text("SharkName"));
		Click("CloseSkinsButton");
		Click("SkinsButton");
		Assert.AreEqual("Mecha Jaws", Text("SharkName"), "the shop opens on the selected skin");
	}

	[Test]
	public void UnpaidPurchaseShowsTheFailureTextAndGrantsNothing()
	{
		StartLobby();
		// The reload destroys the first lobby's DialogPanel before the purchase, which the handler
		// check below relies on.
		ReloadLobby();
		OpenShopAt("SharkCarousel", 1);
		Click("BuySharkButton", 0.5f);
		Assert.AreEqual("The payment was declined.", Message);
		Assert.IsFalse(Progress.InventoryIds.Contains(Mecha));
		Assert.IsTrue(Get<Button>("BuySharkButton").interactable);
		Click("DialogContinue");
		Assert.IsNull(Message);
		Assert.IsTrue(Visible("SkinsPanel"));
		var adFailed = (Action)typeof(Ads).GetField("RewardedVideoAdShowFailed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Service.Ads);
		var handlers = adFailed.GetInvocationList().Concat(Service.Purchasing.PurchaseFailed.GetInvocationList());
		// panel == null uses Unity's overloaded equality, true for a destroyed object still
		// referenced from C#, so any handler left on the ads-failed or purchase-failed lists by
		// the first lobby is found.
		Assert.IsFalse(handlers.Any(h => h.Target is DialogPanel panel && panel == null), "the first lobby's destroyed panel no longer listens");
	}

	[Test]
	public void PaidPurchaseIsValidatedGrantedAndShownOwned()
	{
		// The device is set to an Android phone before time runs; StoreStandIn pays and the
		// backend accepts receipts, so the purchase passes both.
		StartLobby(() => EngineDriver.SetDevice(RuntimePlatform.Android, DeviceType.Handheld, "Phone", 4096));
		StoreStandIn.PaysPurchases = true;
		PlayFabBackend.AllowReceiptValidation = true;
		OpenShopAt("BoatCarousel", 1);
		Assert.AreEqual("Motor Boat", Text("BoatName"));
		Assert.AreEqual("$0.99", Text("BoatPrice"));
		Click("BuyBoatButton", 0.5f);
		Assert.IsNull(Message);
		Assert.IsTrue(Progress.InventoryIds.Contains(Motor));
		Assert.IsTrue(PlayFabBackend.Current.Inventory.Any(i => i.ItemId == Motor), "the backend validated the receipt and granted the item");
		Assert.IsTrue(Visible("BoatOwned"));
		Assert.IsFalse(Visible("BuyBoatButton"));
		Click("SelectButton");
		Assert.AreEqual("MotorBoat", PlayerPrefs.GetString("SelectedBoatSkin"));
	}

	[Test]
	public void RefusedReceiptShowsTheFailureAndGrantsNothing()
	{
		// Like the paid purchase but without enabling receipt validation: the store pays, the
		// backend refuses, and the item is not granted.
		StartLobby(() => EngineDriver.SetDevice(RuntimePlatform.Android, DeviceType.Handheld, "Phone", 4096));
		StoreStandIn.PaysPurchases = true;
		OpenShopAt("BoatCarousel", 1);
		Click("BuyBoatButton", 0.5f);
		Assert.AreEqual("The store is not available right now.", Message);
		Assert.IsFalse(Progress.InventoryIds.Contains(Motor));
		Assert.IsTrue(Visible("BuyBoatButton"));
	}

	[Test]
	public void AnEarnedSkinIsStillOwnedAndSelectedAfterARestartWithTheSamePrefsFile()
	{
		// A unique temp prefs file shared by both sessions; the finally deletes it and the
		// .playfab.json file kept beside it.
		var prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
		try
		{
			StartLobby(prefsFile: prefs);
			// The boat is granted through an achievement instead of bought, then selected.
			Service.Purchasing.GrantItem(Motor, true, achievementName: "Experience1");
			OpenShopAt("BoatCarousel", 1);
			Click("SelectButton");
			Application.Quit();

			NewSessionAttribute.Begin();
			StartLobby(prefsFile: prefs);
			Click("SkinsButton");
			Assert.AreEqual("Motor Boat", Text("BoatName"));
			Assert.IsTrue(Visible("BoatOwned"));
			Assert.AreEqual("Selected", Sprite("BoatSelected"));
		}
		finally
		{
			File.Delete(prefs);
			File.Delete(prefs + ".playfab.json");
		}
	}

	[Test]
	public void NoAdsDisablesItsButtonAndTheNextLobbyHidesIt()
	{
		StartLobby();
		StoreStandIn.PaysPurchases = true;
		Click("NoAdsButton", 0.5f);
		Assert.IsTrue(Progress.PurchasedNoAds);
		Assert.IsFalse(Get<Button>("NoAdsButton").interactable);
		// The button is only disabled after buying; the next lobby hides it.
		ReloadLobby();
		Assert.IsFalse(Visible("NoAdsButton"));
	}

	[Test]
	public void SettingsAreSavedAndRestored()
	{
		StartLobby();
		Click("SettingsButton");
		// Clicking flips canVibrate; the test flips it back by hand before the reload, so the
		// reload must restore it from the saved setting.
		var vibrate = !Vibrations.canVibrate;
		Click("VibrationsButton");
		Assert.AreEqual(vibrate, Vibrations.canVibrate);
		Actions.Toggle("ActionButtonToggle on");
		Actions.Slide("MusicVolume -20");
		Actions.Slide("EffectsVolume -35");
		Assert.IsTrue(Prefs.GetBool("ActionButton"));
		Assert.AreEqual(-20f, PlayerPrefs.GetFloat("musicVol"));
		Assert.AreEqual(-35f, PlayerPrefs.GetFloat("gameEffectsVol"));

		Vibrations.canVibrate = !vibrate;
		ReloadLobby();
		Assert.AreEqual(vibrate, Vibrations.canVibrate);
		var mixer = UnityEngine.Object.FindObjectOfType<AudioManager>().masterMixer;
		mixer.GetFloat("musicVol", out var music);
		mixer.GetFloat("matchMusicVol", out var matchMusic);
		mixer.GetFloat("gameEffectsVol", out var effects);
		// The music slider's value is applied to both musicVol and matchMusicVol.
		Assert.AreEqual((-20f, -20f, -35f), (music, matchMusic, effects));
		Click("SettingsButton");
		Assert.AreEqual(-20f, Get<Slider>("MusicVolume").value);
		Assert.AreEqual(-35f, Get<Slider>("EffectsVolume").value);
		Assert.IsTrue(Get<Toggle>("ActionButtonToggle").isOn);
	}

	[Test]
	public void EscapeAsksToQuitOnTheMainScreenAndClosesAnOpenSubScreen()
	{
		StartLobby();
		// Escape on the main screen asks to quit; with a sub-screen open it closes that instead; a
		// second Escape while asking answers No; Confirm requests the quit.
		Escape();
		Assert.AreEqual("Do you want to quit?", Message);
		Click("DialogCancel");
		Assert.IsNull(Message);

		Click("SettingsButton");
		Escape();
		Assert.IsFalse(Visible("SettingsPanel"));
		Assert.IsNull(Message);
		Escape();
		Assert.AreEqual("Do you want to quit?", Message);
		Escape();
		Assert.IsNull(Message, "a second Escape answers No");
		Escape();
		Click("DialogConfirm");
		Assert.IsTrue(EngineDriver.QuitRequested);
	}

	[Test]
	public void EscapeDismissesAMessageOverASubScreen()
	{
		StartLobby();
		OpenShopAt("SharkCarousel", 1);
		// The unpaid purchase shows its message over the skins panel; Escape removes only the
		// message.
		Click("BuySharkButton", 0.5f);
		Assert.IsNotNull(Message);
		Escape();
		Assert.IsNull(Message);
		Assert.IsTrue(Visible("SkinsPanel"));
	}

	[Test]
	public void ExperienceViewShowsTheRankForTheExperience()
	{
		// Set before time runs so the lobby reads them at start: 350 experience shows Rank3, and
		// adding 50 updates the text to 400 without a reload.
		StartLobby(() => { Prefs.SetBool("CompletedFirstLogin", true); Prefs.SetInt("Experience", 350); });
		Assert.AreEqual("350", Text("ExperienceText"));
		Assert.AreEqual("Rank3", Sprite("RankIcon"));
		Service.Progress.UpdateExperienceWithScore(50);
		Assert.AreEqual("400", Text("ExperienceText"));
	}

	[Test]
	public void AchievementsPopUpOneAfterAnother()
	{
		StartLobby();
		// 350 experience meets the 100 and 300 achievements; each pops up with its reward model,
		// the second after three seconds, and none is visible three seconds later.
		Service.Progress.Experience.Value = 350;
		Service.AchievementTracker.UpdateAdAchievements();
		EngineDriver.RunFrames(2);
		Assert.AreEqual("Reach 100 experience", Text("Requirement"));
		Assert.AreEqual(1, GameObject.Find("Model").transform.childCount, "the reward's model is shown");
		EngineDriver.RunSeconds(3f);
		Assert.AreEqual("Reach 300 experience", Text("Requirement"));
		Assert.AreEqual(1, GameObject.Find("Model").transform.childCount);
		EngineDriver.RunSeconds(3f);
		Assert.IsFalse(Visible("Achievement"));
	}

	[Test]
	public void LeaderboardListsTheTopScoresInOrder()
	{
		StartLobby(() =>
		{
			// Players are seeded out of order; rows come sorted by TopScore, highest first,
			// numbered from 1, and the top three get Gold, Silver and Bronze.
			foreach (var (name, score) in new[] { ("Cy", 300), ("Al", 900), ("Di", 100), ("Bo", 500) })
				PlayFabBackend.Players[name] = new PlayFabBackend.Player { PlayFabId = name, DisplayName = name, Statistics = { ["TopScore"] = score } };
		});
		Click("LeaderboardButton", 0.2f);
		var rows = GameObject.Find("Rows").transform.Cast<Transform>()
			.Select(r => string.Join(" ", r.GetComponentsInChildren<Text>().Select(t => t.text))).ToList();
		CollectionAssert.AreEqual(new[] { "1 Al 900", "2 Bo 500", "3 Cy 300", "4 Di 100" }, rows);
		var medals = GameObject.Find("Rows").GetComponentsInChildren<LeaderboardPlayerSlotTop3View>().Select(s => s.RankImage.sprite.name);
		CollectionAssert.AreEqual(new[] { "Gold", "Silver", "Bronze" }, medals);
	}

	[Test]
	public void RewardedAdWindowPlaysTheAdAndClosesOnSuccess()
	{
		// With LastSPGained at 40, watching the ad brings Experience to 40.
		StartLobby(() => PlayerPrefs.SetInt("LastSPGained", 40));
		var closed = new System.Collections.Generic.List<string>();
		Click("FreeXPButton");
		Assert.IsTrue(Visible("RewardedAdWindow"));
		Get<RewardedAdWindow>("RewardedAdWindow").SetUpWindow(40, "Double XP", () => closed.Add("first"));
		Click("WatchVideoButton", 0.2f);
		Assert.AreEqual(40, Service.Progress.Experience.Value, "the ad adds the last gain once more, doubling it");
		EngineDriver.RunSeconds(0.6f);
		Assert.IsFalse(Visible("RewardedAdWindow"), "the outro hides the window");
		Click("FreeXPButton");
		// Setting the window up again replaces the callback, so this close adds only "second".
		Get<RewardedAdWindow>("RewardedAdWindow").SetUpWindow(40, "Double XP", () => closed.Add("second"));
		Click("CloseRewardWindowButton", 0.7f);
		Assert.IsFalse(Visible("RewardedAdWindow"));
		CollectionAssert.AreEqual(new[] { "first", "second" }, closed, "each close runs only its own set-up's callback");

		ReloadLobby();
		// After the reload exactly one AudioManager handler is left on the watched event, the new
		// lobby's.
		var watched = (Delegate)typeof(Ads).GetField("RewardedVideoAdWatchedSuccessfully", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Service.Ads);
		Assert.AreEqual(1, watched.GetInvocationList().Count(d => d.Target is AudioManager), "the old lobby's unmute is let go");
	}

	[Test]
	public void RatePromptIsDueOnceTheLobbysConditionsAndTwoWinsAreMet()
	{
		StartLobby();
		EngineDriver.RunSeconds(0.5f);
		// After these two results the rate box's conditions are still unmet; the third result
		// meets them.
		GameLogic.WinHandler(true, false, 10, GameMode.Classic);
		GameLogic.WinHandler(false, true, 5, GameMode.Classic);
		Assert.IsFalse(PaperPlaneTools.RateBox.Instance.CheckConditionsAreMet(), "one win, and a loss doesn't count");
		GameLogic.WinHandler(true, true, 10, GameMode.Classic);
		Assert.IsTrue(PaperPlaneTools.RateBox.Instance.CheckConditionsAreMet());
	}

	[Test]
	public void TheResetButtonWipesThePrefsAndTheTermsButtonOpensTheLegalNotice()
	{
		StartLobby();
		Click("SettingsButton");
		// Reset removes Consented from PlayerPrefs; Terms then loads the LegalNotice scene.
		Click("ResetButton");
		Assert.IsFalse(PlayerPrefs.HasKey("Consented"));
		Click("TermsButton");
		Assert.AreEqual(Scenes.LegalNotice, SceneManager.GetActiveScene().name);
	}

	[Test]
	public void TheFaqButtonOpensTheSupportFaqs()
	{
		StartLobby();
		Click("SettingsButton");
		// Console output is captured during the click and restored in finally, even if the click
		// throws.
		var console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { Click("FaqButton"); }
		finally { Console.SetOut(console); }
		StringAssert.Contains("Helpshift: FAQs opened", output.ToString());
	}
}
