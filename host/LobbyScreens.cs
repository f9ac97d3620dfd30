// The lobby's screens besides matchmaking, built into the "Menu" scene as the engine loads it: the skins shop
// (SkinView, its two carousels with their AchievementViews and buy buttons), the no-ads button, the action-button
// setting and the links in the settings panel, the leaderboard, the rewarded-ad window and the loading tip on the
// waiting panel. Only the objects and serialized fields the project's code looks up or binds.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class LobbyScreens
{
	public static void Build(Transform lobby)
	{
		BuildShop(lobby);
		var noAds = Ui.Image(lobby, "NoAdsButton");
		MenuScene.Tmp(noAds.transform, "Label", "Remove ads");
		noAds.AddComponent<PurchasingButton>().purchasableItemId = Progress.NoAdsItemId;

		var settings = lobby.Find("SettingsPanel");
		var toggle = Ui.Toggle(settings, "ActionButtonToggle", "Action button").GetComponent<Toggle>();
		settings.gameObject.AddComponent<Settings>().Set("actionToggle", toggle).Set("closeButton", settings.Find("CloseSettingsButton").GetComponent<Button>());
		var privacy = MenuScene.Button(settings, "PrivacyButton", "Privacy policy");
		privacy.onClick.AddListener(privacy.gameObject.AddComponent<OpenURL>().Set("link", "https://example.com/privacy-policy").OpenLink);
		var terms = MenuScene.Button(settings, "TermsButton", "Terms of use");
		terms.onClick.AddListener(terms.gameObject.AddComponent<LoadScene>().With(l => l.sceneName = Scenes.LegalNotice).ButtonLoad);
		MenuScene.Button(settings, "ResetButton", "Reset progress").gameObject.AddComponent<ClearPlayerPrefs>();

		var (board, _) = Screen(lobby, "Leaderboard");
		var rows = Ui.Child(board.transform, "Rows");
		var leaderboard = board.AddComponent<Leaderboard>();
		leaderboard.playerList = new List<PlayerLeaderboardEntry>();
		board.AddComponent<LeaderboardView>().Set("leaderboard", leaderboard).Set("verticalBox", rows)
			.Set("leaderboardPlayerSlotPrefab", Slot<LeaderboardPlayerSlot>()).Set("leaderboardPlayerSlotTopPrefab", Slot<LeaderboardPlayerSlotTop3View>());
		SeedTopScores();

		var window = Ui.Child(lobby, "RewardedAdWindow");
		window.SetActive(false);
		window.AddComponent<ViewTransitionEvents>().Set("intro", new UnityEvent()).Set("outro", new UnityEvent());
		var ad = window.AddComponent<RewardedAdWindow>();
		ad.title = MenuScene.Tmp(window.transform, "Title", "Watch a video to multiply your last experience");
		ad.prizeAmount = MenuScene.Tmp(window.transform, "Prize", "");
		ad.rewardedAdButton = MenuScene.Button(window.transform, "WatchVideoButton", "Watch");
		ad.closeWindowButton = MenuScene.Button(window.transform, "CloseRewardWindowButton", "Close");
		ad.closeWindowButton.onClick.AddListener(ad.HideWindow);
		MenuScene.Button(lobby, "FreeXPButton", "Free XP").onClick.AddListener(ad.ShowWindow);

		var waiting = lobby.Find("WaitingPanel");
		var messages = ScriptableObject.CreateInstance<LoadingMessages>().Set("messages", Enumerable.Range(1, 99)
			.Select(i => Services.GetTranslationByID(Services.LocalizationTab.Loading, "Txt_Message" + i)).TakeWhile(m => m != null).ToList());
		waiting.gameObject.AddComponent<LoadingScreenMessages>().Set("messageText", MenuScene.Tmp(waiting, "LoadingTip", "")).Set("messagesConfig", messages).Set("isMenu", true);
	}

	static void BuildShop(Transform lobby)
	{
		var (panel, close) = Screen(lobby, "Skins");
		var view = panel.AddComponent<SkinView>();
		var selected = Sprite("Selected");
		view.Set("skinsConfig", Assets.Skins).Set("selectedSprite", selected).Set("notSelectedSprite", Sprite("NotSelected")).Set("closeButton", close);
		foreach (var kind in new[] { "Shark", "Boat" })
		{
			var carousel = Ui.Child(panel.transform, kind + "Carousel");
			var center = Ui.Child(carousel.transform, kind + "Center");
			var content = Ui.Child(carousel.transform, kind + "Skins");
			var distance = kind == "Shark" ? 560 : 530;
			var skins = Assets.Data("Skins").GetProperty(kind.ToLower() + "Skins").EnumerateObject().Select((skin, i) =>
			{
				var item = Ui.Child(content.transform, skin.Name);
				item.transform.localPosition = new Vector3(i * distance, 0, 0);
				item.AddComponent<CatalogItem>().itemId = Enum.Parse<CatalogID>(skin.Value.GetProperty("catalogId").GetString());
				return item;
			}).ToList();
			var achievement = Ui.Child(panel.transform, kind + "Achievement").AddComponent<AchievementView>();
			var requirement = Ui.Child(achievement.transform, kind + "Requirement");
			achievement.Set("skins", skins.Select(s => s.GetComponent<CatalogItem>()).ToList()).Set("requirementPanel", requirement)
				.Set("requirementText", MenuScene.Tmp(requirement.transform, kind + "RequirementText", ""));
			var buy = Ui.Image(panel.transform, "Buy" + kind + "Button");
			var price = MenuScene.Tmp(buy.transform, kind + "Price", "");
			view.Set(kind.ToLower() + "Skins", skins).Set(kind.ToLower() + "SkinsContent", content.transform).Set(kind.ToLower() + "ContentCenter", center.transform)
				.Set(kind.ToLower() + "NameText", MenuScene.Tmp(panel.transform, kind + "Name", ""))
				.Set(kind.ToLower() + "SelectedCircle", Ui.Image(panel.transform, kind + "Selected").GetComponent<Image>().With(i => i.sprite = selected))
				.Set(kind.ToLower() + "PurchaseButton", buy.AddComponent<PurchasingButton>()).Set(kind.ToLower() + "PriceTxt", price)
				.Set(kind.ToLower() + "OwnedSprite", MenuScene.Tmp(panel.transform, kind + "Owned", "Owned").gameObject)
				.Set("offlineWarning" + kind, MenuScene.Tmp(panel.transform, kind + "Offline", "The store is offline").With(t => t.gameObject.SetActive(false)).gameObject)
				.Set(kind.ToLower() + "AchievementView", achievement);
			var trigger = (drag: new UnityEvent(), end: new UnityEvent());
			trigger.drag.AddListener(kind == "Shark" ? view.OnSharkDrag : view.OnBoatDrag);
			trigger.end.AddListener(kind == "Shark" ? view.OnEndSharkDrag : view.OnEndBoatDrag);
			Actions.DragTriggers[carousel] = trigger;
			if (kind == "Shark")
			{
				var device = content.transform.Find(SharkSkinType.DeviceJaws.ToString());
				view.Set("droidSharkPrefab", Ui.Child(device, "DroidShark")).Set("macSharkPrefab", Ui.Child(device, "MacShark"));
			}
		}
		view.Set("selectButton", MenuScene.Button(panel.transform, "SelectButton", "Select"));
	}

	/// A sub-screen: its open button on the lobby, the panel (hidden), and its close button.
	static (GameObject panel, Button close) Screen(Transform lobby, string name)
	{
		var panel = Ui.Child(lobby, name + "Panel");
		panel.SetActive(false);
		MenuScene.Button(lobby, name + "Button", name).onClick.AddListener(() => panel.SetActive(true));
		var close = MenuScene.Button(panel.transform, "Close" + name + "Button", "Close");
		close.onClick.AddListener(() => panel.SetActive(false));
		return (panel, close);
	}

	static Sprite Sprite(string name) => UnityEngine.Sprite.Create(null, default, default).With(s => s.name = name);

	/// A leaderboard row prefab: rank, name and score texts; the top rows also show a medal for their place.
	static GameObject Slot<T>() where T : Component
	{
		var top = typeof(T) == typeof(LeaderboardPlayerSlotTop3View);
		var prefab = EngineDriver.CreatePrefab(top ? "TopPlayerSlot" : "PlayerSlot");
		Text Field(string name) => Ui.Text(prefab.transform, name, "").GetComponent<Text>();
		var slot = prefab.AddComponent<T>().Set("playerRank", Field("Rank"));
		if (top) slot.Set("rankimage", Ui.Image(prefab.transform, "Medal").GetComponent<Image>()).Set("rankSprites", new[] { "Gold", "Silver", "Bronze" }.Select(Sprite).ToList());
		slot.Set("playerName", Field("Name")).Set("score", Field("Score"));
		return prefab;
	}

	/// The title's backend holds other players' best scores; the in-memory one starts empty, so the host gives it some.
	static void SeedTopScores()
	{
		if (PlayFabBackend.Players.Values.Any(p => p.Statistics.ContainsKey("TopScore"))) return;
		foreach (var (name, score) in new[] { ("Quint", 940), ("Hooper", 720), ("Brody", 655), ("Ellen", 410), ("Pipit", 230) })
			PlayFabBackend.Players["seed-" + name] = new PlayFabBackend.Player { PlayFabId = "seed-" + name, DisplayName = name, Statistics = { ["TopScore"] = score } };
	}
}
