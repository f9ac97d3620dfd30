// The "Menu" scene, lobby and match in one, as the engine loads it: only the objects and serialized fields the
// project's code looks up or binds; blank placeholders stand for art.
using System;
using System.Collections.Generic;
using System.Linq;
using BreachUI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class MenuScene
{
	public static void Build()
	{
		Prefabs.Register();
		var config = Assets.GameConfig;

		var camera = new GameObject("Main Camera", typeof(Camera), typeof(Animator)) { tag = "MainCamera" };
		var followCam = camera.AddComponent<FollowCam>();
		camera.GetComponent<Animator>().AddEvent("CamZoom", 0.5f, followCam, nameof(FollowCam.OnCamZoomAnimEnded));

		var world = new GameObject("World").transform;
		var lighting = Obj(world, "Lighting", typeof(Light));
		lighting.tag = "LightingMoodChanger";
		var mood = lighting.AddComponent<MoodChanger>();
		mood.water = new Material(Shader.Find("Water"));
		mood.lightsource = lighting.GetComponent<Light>();
		Assets.Fill(mood, Assets.Data("Moods"));

		var audio = Obj(world, "Audio");
		AudioSource Source(string name) => Obj(audio.transform, name, typeof(AudioSource)).GetComponent<AudioSource>();
		var lobbyMusic = Source("LobbyMusic");
		var musicManager = audio.AddComponent<AudioManager>();
		musicManager.masterMixer = new AudioMixer();

		var geometry = Obj(world, "InitialGeometry");
		var jawsProp = Obj(world, "JawsProp");
		var lobbyBoats = Enum.GetValues(typeof(BoatSkinType)).Cast<BoatSkinType>().ToDictionary(t => t, t => Model(geometry, t.ToString()));
		var lobbySharks = Enum.GetValues(typeof(SharkSkinType)).Cast<SharkSkinType>().ToDictionary(t => t, t => Model(geometry, t.ToString()));

		var spawnCenter = Obj(world, "SpawnCenter").AddComponent<SpawnCenter>();
		var waypoints = Obj(world, "BonusBoatWaypoints");
		var nodes = Enumerable.Range(0, 8).Select(i =>
		{
			var node = Obj(waypoints.transform, "Waypoint" + i, typeof(SphereCollider)).AddComponent<WaypointsNode>();
			node.transform.position = Quaternion.Euler(0, i * 45f, 0) * new Vector3(0, 0, 450);
			node.GetComponent<SphereCollider>().isTrigger = true;
			node.GetComponent<SphereCollider>().radius = 20f;
			return node;
		}).ToList();
		for (var i = 0; i < nodes.Count; i++) nodes[i].Set("next", nodes[(i + 1) % nodes.Count]);

		var pickUps = Obj(world, "PickUpContainer").AddComponent<PickUpContainerConfig>();
		pickUps.pickUpGameObjs = Prefabs.PickUps;
		pickUps.GeneratePickUpList();

		// The lobby
		var lobby = Ui.Canvas("LobbyCanvas");
		lobby.AddComponent<LobbyUIManager>();
		var nickname = Ui.Child(lobby.transform, "NicknameField").AddComponent<TMP_InputField>();
		var modeText = Tmp(lobby.transform, "ModeText", "");
		var modes = new[] { ("Jaws", "jaws", GameMode.SharkOnly), ("Hunter", "hunter", GameMode.BoatOnly), ("KingOfTheSea", "king", GameMode.Classic), ("Local", "local", GameMode.Local) }
			.Select(m => (button: Button(lobby.transform, m.Item1 + "Button", Services.GetTranslationByID(Services.LocalizationTab.GameModes, "Btn_" + m.Item1)), field: m.Item2, mode: m.Item3))
			.Select(m => (m.button, toggle: m.button.gameObject.AddComponent<ToggleAction>(), m.field, m.mode)).ToList();

		var experience = Ui.Child(lobby.transform, "Experience").AddComponent<ExperienceView>();
		experience.config = Assets.Ranks;
		experience.experienceBarText = Tmp(experience.transform, "ExperienceText", "");
		experience.levelIcon = Ui.Image(experience.transform, "RankIcon").GetComponent<Image>();
		experience.expSlider = Ui.Child(experience.transform, "ExperienceBar").AddComponent<Slider>();

		var playPanel = Ui.Child(lobby.transform, "PlayPanel");
		var quick = Button(playPanel.transform, "PlayButton", "Play");
		var host = Button(playPanel.transform, "HostButton", "Host");
		var codeField = Ui.Child(playPanel.transform, "CodeField").AddComponent<TMP_InputField>();
		var join = Button(playPanel.transform, "JoinButton", "Join");
		var waiting = Ui.Child(lobby.transform, "WaitingPanel");
		var mmUi = lobby.AddComponent<MatchmakingUI>().Set("playPanel", playPanel).Set("quickMatchButton", quick).Set("hostButton", host)
			.Set("joinButton", join).Set("codeField", codeField).Set("waitingPanel", waiting).Set("statusText", Tmp(lobby.transform, "StatusText", ""))
			.Set("codeText", Tmp(waiting.transform, "CodeText", "")).Set("startMatchButton", Button(waiting.transform, "StartMatchButton", "Start"))
			.Set("cancelButton", Button(waiting.transform, "CancelButton", "Cancel"));

		var settingsPanel = Ui.Child(lobby.transform, "SettingsPanel");
		settingsPanel.SetActive(false);
		Button(lobby.transform, "SettingsButton", "Settings").onClick.AddListener(() => settingsPanel.SetActive(true));
		var settings = settingsPanel.AddComponent<SettingsPanel>();
		musicManager.music = Slider(settingsPanel.transform, "MusicVolume", musicManager.SetMusicVolume);
		musicManager.sfx = Slider(settingsPanel.transform, "EffectsVolume", musicManager.SetGameEffectsVolume);
		var vibrations = Button(settingsPanel.transform, "VibrationsButton", "Vibrations");
		var vibrationsOn = Tmp(vibrations.transform, "VibrationsState", "");
		var vibrationsToggle = vibrations.gameObject.AddComponent<ToggleAction>();
		vibrationsToggle.onEvents = Event(() => { settings.ToggleVibrations(false); vibrationsOn.text = "Off"; });
		vibrationsToggle.offEvents = Event(() => { settings.ToggleVibrations(true); vibrationsOn.text = "On"; });
		vibrations.onClick.AddListener(vibrationsToggle.CallNextToggleableAction);
		Button(settingsPanel.transform, "FaqButton", "FAQ").onClick.AddListener(settings.OpenFaq);
		var close = Button(settingsPanel.transform, "CloseSettingsButton", "Close");
		close.onClick.AddListener(() => settingsPanel.SetActive(false));
		settings.Set("toggle", vibrationsToggle).Set("closeButton", close);

		// The match HUD and overlays
		var matchCanvas = Ui.Canvas("MatchCanvas");
		var hud = Ui.Child(matchCanvas.transform, "HUD");
		hud.SetActive(false);
		mmUi.Set("matchHud", hud);
		var matchUi = matchCanvas.AddComponent<MatchUI>();
		var leaderboard = Ui.Child(hud.transform, "Leaderboard").AddComponent<LeaderBoardView>().Set("entries", Enumerable.Range(1, 3).Select(i =>
		{
			var row = Ui.Child(hud.transform.Find("Leaderboard"), "Entry" + i);
			return new Entry().Set("playerName", Tmp(row.transform, "Name", "")).Set("playerScore", Tmp(row.transform, "Score", ""))
				.Set("jawsIndicator", Ui.Image(row.transform, "JawsIndicator").With(go => go.SetActive(false)).GetComponent<Image>());
		}).ToList());
		var joystick = Ui.Child(hud.transform, "JoyStick").AddComponent<OnscreenJoyStick>().Set("touchTracker", hud.transform.Find("JoyStick").gameObject.AddComponent<UITouchTracker>())
			.Set("controllerTracker", hud.transform.Find("JoyStick").gameObject.AddComponent<USBControllerTracker>()).Set("parentPanel", hud)
			.Set("Knob", Ui.Child(hud.transform.Find("JoyStick"), "Knob").AddComponent<Image>()).Set("rectTrans", hud.transform.Find("JoyStick"));
		var pointer = Ui.Child(hud.transform, "SharkPointer").AddComponent<UIGuidingArrow>().Set("pointer", Ui.Image(hud.transform.Find("SharkPointer"), "Arrow").With(go => go.SetActive(false)));
		var blood = Ui.Child(hud.transform, "Blood");
		blood.AddComponent<CanvasGroup>().alpha = 0;
		var holders = Enum.GetValues(typeof(UiEvents)).Cast<UiEvents>().Where(e => e != UiEvents.Achievement).ToDictionary(e => e, e => Holder(matchCanvas.transform, e));
		foreach (var e in new[] { UiEvents.FingerDrag, UiEvents.Letterbox, UiEvents.StartToast, UiEvents.JawsToast, UiEvents.FinishLeaderBoard, UiEvents.MatchPlacement })
			holders[e].AddComponent<Animator>();
		holders[UiEvents.FingerDrag].AddComponent<DisableTimed>().Set("disableAfterSeconds", 5f);
		// The end-of-match lists show by animation, not by activation.
		holders[UiEvents.FinishLeaderBoard].SetActive(true);
		holders[UiEvents.MatchPlacement].SetActive(true);
		// The score and kill-shot toasts show as clones of these blank holders.
		holders[UiEvents.scoreUp].SetActive(true);
		holders[UiEvents.KillShot].SetActive(true);
		var match = Obj(world, "Match").AddComponent<Match>();
		Button(holders[UiEvents.Continue].transform, "Continue", "Continue").onClick.AddListener(match.ContinueButtonClicked);
		var ad = holders[UiEvents.RewardedAdToast].transform;
		var rewards = new RewardedAdReferences
		{
			showAdButton = Button(ad, "WatchAdButton", "Watch ad"), scoreMultText = Tmp(ad, "ScoreMultiplier", ""), prevXP = Tmp(ad, "PreviousXP", ""),
			nextXP = Tmp(ad, "NextXP", ""), rewardAmount = Tmp(ad, "RewardAmount", "").With(t => t.gameObject.SetActive(false)),
			xpSlider = Ui.Child(ad, "XPBar").AddComponent<Slider>(), rewardSlider = Ui.Child(ad, "RewardBar").AddComponent<Slider>(),
			nextRewardText = Tmp(ad, "NextReward", "Next reward").gameObject, rewardHolder = Ui.Child(ad, "RewardHolder").transform, sliderLerpDuration = 1f
		};
		matchUi.finishEntry = Prefabs.FinishEntry();
		matchUi.Set("leaderboardPanel", leaderboard).Set("timerText", Tmp(hud.transform, "Timer", "")).Set("startTimerText", holders[UiEvents.StartTimer].GetComponentInChildren<TextMeshProUGUI>(true))
			.Set("respawnTimer", holders[UiEvents.RespawnIn].GetComponentInChildren<TextMeshProUGUI>(true)).Set("toastCanvas", matchCanvas)
			.Set("action", Ui.Child(hud.transform, "ActionButton").AddComponent<ActionButton>()).Set("blood", blood).Set("config", config)
			.Set("rewardedAdReferences", rewards).Set("animHolders", holders.Select(h => new AnimationHolder { events = h.Key, animation = h.Value }).ToList());

		var dialogCanvas = Ui.Canvas("DialogCanvas");
		var blocker = Ui.Image(dialogCanvas.transform, "Blocker").With(go => go.SetActive(false));
		var messagePanel = Ui.Image(dialogCanvas.transform, "MessagePanel").With(go => go.SetActive(false));
		var dialog = dialogCanvas.AddComponent<DialogPanel>().Set("blocker", blocker).Set("messagePanel", messagePanel)
			.Set("messagePanelText", Tmp(messagePanel.transform, "Message", "").With(t => t.gameObject.SetActive(false)))
			.Set("loadingImg", Ui.Image(dialogCanvas.transform, "Loading").With(go => go.SetActive(false)).GetComponent<Image>());
		foreach (var name in new[] { "Continue", "Confirm", "Cancel" })
			dialog.Set(name.ToLower() + "Button", Button(dialogCanvas.transform, "Dialog" + name, "").With(b => b.gameObject.SetActive(false)));

		var achievementCanvas = Ui.Canvas("AchievementCanvas");
		var achievementHolder = Ui.Child(achievementCanvas.transform, "Achievement");
		var achievementView = new AchievementAlertView().Set("achievementModel", Ui.Child(achievementHolder.transform, "Model"))
			.Set("achievementReqText", Tmp(achievementHolder.transform, "Requirement", ""));
		achievementHolder.SetActive(false);
		achievementCanvas.AddComponent<AchievementUI>().Set("achivementConfig", Service.AchievementTracker.AchieveConfig).Set("achievementView", achievementView)
			.Set("animHolders", new List<AnimationHolder> { new AnimationHolder { events = UiEvents.Achievement, animation = achievementHolder } });

		var references = Obj(world, "SceneReferences").AddComponent<SceneReferences>();
		references.MusicHumans = Source("MusicHumans");
		references.MusicJaws = Source("MusicJaws");
		references.MusicJawsProx = Source("MusicJawsProx");
		references.BecomeJaws = Source("BecomeJaws");
		references.Match = match;
		references.Lobby = lobby;
		references.MoodLight = mood;
		references.FollowCam = followCam;
		references.GameStartCenter = spawnCenter;
		references.BonusBoatWaypoints = waypoints;
		references.PrefabContainer = pickUps;
		references.MatchCanvas = matchUi;
		references.JoyStick = joystick;
		references.OffScreenPointer = pointer;
		references.DialogPanel = dialog;

		var matchmaking = Obj(world, "Matchmaking").AddComponent<Matchmaking>();
		match.gameConfig = config;
		match.Set("inputField", nickname).Set("modeTxt", modeText).Set("skinsConfig", Assets.Skins).Set("lobbyBoatSkins", lobbyBoats)
			.Set("lobbySharkSkins", lobbySharks).Set("ui", mmUi).Set("main", camera.GetComponent<Camera>()).Set("initialGeometry", geometry)
			.Set("lobbyMusic", lobbyMusic).Set("musicManager", musicManager).Set("jawsProp", jawsProp).Set("settings", settings)
			.Set("sceneReferences", references).Set("matchmaking", matchmaking).Set("lobbyDroidShark", Model(geometry, "DroidShark"))
			.Set("lobbyMacShark", Model(geometry, "MacShark"));
		foreach (var m in modes)
		{
			match.Set(m.field + "Btn", m.button).Set(m.field + "Toggle", m.toggle);
			m.toggle.toggleOn = true;
			m.toggle.onEvents = Event(() =>
			{
				match.SetGameMode((int)m.mode);
				m.button.interactable = false;
				foreach (var other in modes.Where(o => o.toggle != m.toggle)) other.toggle.CallOffActionIfOn();
			});
			m.toggle.offEvents = Event(() => m.button.interactable = true);
			m.button.onClick.AddListener(m.toggle.CallNextToggleableAction);
		}
		LobbyScreens.Build(lobby.transform);
	}

	static GameObject Obj(Transform parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent);
		return go;
	}

	static GameObject Model(GameObject parent, string name) => Obj(parent.transform, name).With(go => go.SetActive(false));

	static GameObject Holder(Transform canvas, UiEvents e)
	{
		var holder = Ui.Child(canvas, e.ToString());
		Tmp(holder.transform, e + "Text", Toasts.TryGetValue(e, out var text) ? text : "");
		holder.SetActive(false);
		return holder;
	}

	static readonly Dictionary<UiEvents, string> Toasts = new Dictionary<UiEvents, string>
	{
		[UiEvents.FingerDrag] = "Drag to move", [UiEvents.StartToast] = "Collect swimmers!", [UiEvents.JawsToast] = "Eat the boats!",
		[UiEvents.MinuteLeft] = "1 minute left", [UiEvents.HalfMinuteLeft] = "30 seconds left", [UiEvents.TenLeft] = "10 seconds left",
		[UiEvents.LastSeconds] = "Last seconds!", [UiEvents.TimesUp] = "Time's up!", [UiEvents.Disabled] = "Sunk!", [UiEvents.DisabledTroll] = "Eaten!",
		[UiEvents.WinBoat] = "You win!", [UiEvents.WinShark] = "You win as Jaws!"
	};

	public static TextMeshProUGUI Tmp(Transform parent, string name, string text)
	{
		var t = Ui.Child(parent, name).AddComponent<TextMeshProUGUI>();
		t.text = text;
		return t;
	}

	public static Button Button(Transform parent, string name, string label)
	{
		var go = Ui.Image(parent, name);
		if (label != null) Tmp(go.transform, "Label", label);
		return go.AddComponent<Button>();
	}

	static Slider Slider(Transform parent, string name, UnityAction<float> changed)
	{
		var slider = Ui.Child(parent, name).AddComponent<Slider>();
		slider.minValue = -80f;
		slider.maxValue = 0f;
		slider.onValueChanged.AddListener(changed);
		return slider;
	}

	static UnityEvent Event(UnityAction action)
	{
		var e = new UnityEvent();
		e.AddListener(action);
		return e;
	}

	public static T With<T>(this T obj, Action<T> action) { action(obj); return obj; }
}
