// The scenes and assets, built in code as the engine would load them: only the objects and serialized fields that
// the project's code looks up or binds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALDEZO.Tests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stands in for the project's scene files by building each scene's objects when the engine loads
/// it. Start resets the engine, optionally points the prefs and the backend's accounts at files,
/// registers the three scenes under their build indices and loads Boot. Boot builds the service
/// prefabs, including the achievements read from a data file and the rewarded-ad settings. Ui
/// supplies the minimal UI objects the legal notice scene wires together.
/// </summary>
public static class Scenes
{
	public const string Boot = "Boot", LegalNotice = "LegalNotice", Menu = "Menu";

	/// Registers the scenes and loads the boot scene; the prefs persist in the given file, the backend's accounts beside it.
	public static void Start(string prefsFile = null)
	{
		// Clears earlier engine state, so each Start begins from an empty session.
		EngineDriver.Reset();
		// With no file, the prefs and backend storage stay as they were.
		if (prefsFile != null)
		{
			PlayerPrefs.UseFile(prefsFile);
			// E.g. player-prefs.txt puts the accounts in player-prefs.txt.playfab.json.
			PlayFab.PlayFabBackend.UseFile(prefsFile + ".playfab.json");
		}
		EngineDriver.RegisterScene(Boot, 0, BuildBoot);
		EngineDriver.RegisterScene(LegalNotice, 1, BuildLegalNotice);
		EngineDriver.RegisterScene(Menu, 2, BuildMenu);
		UnityEngine.SceneManagement.SceneManager.LoadScene(Boot);
		// LoadScene takes effect on a later frame, so one step lets the boot scene build before
		// Start returns.
		EngineDriver.Step();
	}

	static void BuildBoot()
	{
		// The MainCamera tag lets Camera.main find it; ResolutionManager gets this camera
		// directly.
		var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
		var boot = new GameObject("Boot");
		boot.AddComponent<DeviceManager>().SetPrivateField(60, "targetFPS");
		boot.AddComponent<LobbyLoading>();
		boot.AddComponent<ResolutionManager>().SetPrivateField(camera.GetComponent<Camera>(), "targetCamera");
		new GameObject("ServicesInitializer").AddComponent<ServicesInitializer>().SetPrivateField(ServicePrefabs(), "standaloneServices");
	}

	/// The standalone service prefabs: one a service, with the inspector values the services read.
	static GameObject[] ServicePrefabs()
	{
		GameObject Prefab<T>() where T : Component
		{
			var go = EngineDriver.CreatePrefab(typeof(T).Name);
			go.AddComponent<T>();
			return go;
		}
		var achievements = ScriptableObject.CreateInstance<AchievementsConfig>();
		// Skips the header row. The columns are id, counter, amount, reward and option, and
		// Enum.Parse or int.Parse throws on any value that doesn't match.
		foreach (var row in File.ReadLines(Assets.DataFile("Achievements.tsv")).Skip(1).Select(l => l.Split('\t')))
		{
			var achievement = new Achievement
			{
				Id = Enum.Parse<AchievementId>(row[0]), Counts = Enum.Parse<Achievement.Counter>(row[1]), Amount = int.Parse(row[2]),
				Reward = Enum.Parse<CatalogID>(row[3]), RewardOption = Enum.Parse<RewardOption>(row[4]), RewardSkin = Assets.Prefab(row[3])
			};
			// A device-specific reward also needs its variants, e.g. reward X needs X_ios and
			// X_android in Assets.
			if (achievement.RewardOption == RewardOption.DeviceSpecific)
			{
				achievement.IosSkin = Assets.Prefab(row[3] + "_ios");
				achievement.AndroidSkin = Assets.Prefab(row[3] + "_android");
			}
			achievements.Achievements.Add(achievement);
		}
		var prefabs = new[]
		{
			Prefab<Ads>(), Prefab<Account>(), Prefab<com.adjust.sdk.Adjust>(), Prefab<Analytics>(), Prefab<AchievementTracker>(),
			Prefab<com.adjust.sdk.purchase.AdjustPurchase>(), Prefab<HelpShiftInstall>(), Prefab<Messaging>(), Prefab<Purchasing>(),
			Prefab<Progress>(), Prefab<RewardedAdManager>()
		};
		// The indices follow the array order above: 4 is AchievementTracker and 10 is
		// RewardedAdManager, so reordering the array breaks both lookups.
		prefabs[4].GetComponent<AchievementTracker>().SetPrivateField(achievements, "achieveConfig");
		var rewards = prefabs[10].GetComponent<RewardedAdManager>();
		rewards.gameConfig = Assets.GameConfig;
		// The prize weights add up to 10.
		rewards.weightedPrizes = new List<RewardedAdManager.WeightedPrize>
		{
			new RewardedAdManager.WeightedPrize { amount = 25, weight = 6 }, new RewardedAdManager.WeightedPrize { amount = 50, weight = 3 },
			new RewardedAdManager.WeightedPrize { amount = 150, weight = 1 }
		};
		rewards.jawsModePrize = 100;
		return prefabs;
	}

	static void BuildLegalNotice()
	{
		var canvas = Ui.Canvas("LegalNoticeCanvas");
		var view = canvas.AddComponent<LegalNoticeView>();
		var logo = Ui.Image(canvas.transform, "Logo");
		var notice = Ui.Text(canvas.transform, "Notice", "Please read and accept the privacy policy and terms of use.");
		// Logo and notice start hidden and go to the view as its graphic elements.
		logo.SetActive(false);
		notice.SetActive(false);
		var consent = Ui.Toggle(canvas.transform, "ConsentToggle", "I agree");
		var accept = Ui.Button(canvas.transform, "Accept", "Accept");
		var gdpr = accept.AddComponent<GDPRAcceptance>();
		// The accept click is wired to the acceptance component on the same button.
		accept.GetComponent<Button>().onClick.AddListener(gdpr.AcceptedGDPR);
		view.SetPrivateField(consent.GetComponent<Toggle>(), "consentCheck");
		view.SetPrivateField(accept.GetComponent<Button>(), "acceptButton");
		view.SetPrivateField(new[] { logo, notice }, "graphicElements");
	}

	static void BuildMenu() => MenuScene.Build();
}

/// Builds UI objects as the scenes hold them.
public static class Ui
{
	/// <summary>
	/// Only a RectTransform; no Canvas component is added.
	/// </summary>
	public static GameObject Canvas(string name)
	{
		return new GameObject(name, typeof(RectTransform));
	}

	public static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go;
	}

	public static GameObject Text(Transform parent, string name, string text)
	{
		var go = Child(parent, name);
		go.AddComponent<Text>().text = text;
		return go;
	}

	public static GameObject Image(Transform parent, string name)
	{
		var go = Child(parent, name);
		go.AddComponent<Image>();
		return go;
	}

	public static GameObject Button(Transform parent, string name, string label)
	{
		var go = Child(parent, name);
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		// A null label leaves the button without a Label child.
		if (label != null) Text(go.transform, "Label", label);
		return go;
	}

	public static GameObject Toggle(Transform parent, string name, string label)
	{
		var go = Child(parent, name);
		// Every toggle starts off, so the consent box starts unchecked.
		go.AddComponent<Toggle>().isOn = false;
		if (label != null) Text(go.transform, "Label", label);
		return go;
	}
}
