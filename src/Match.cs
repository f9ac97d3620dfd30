/*
 * Drives the lobby scene and the hand-off into a match. Awake measures load time, starts
 * purchasing and PlayFab login, and wires matchmaking, UI and ad-audio handlers. It also registers
 * MatchStarting actions that remove lobby scenery, record match load time and stop lobby music.
 * Start restores the saved game mode, SetGameMode saves it and swaps the displayed boat and shark
 * models, and a successful PlayFab login drives analytics, progress merging and Adjust start-up.
 * OnDestroy removes the event subscriptions and resets the static GameLogic and
 * PlayerObjectRegistry state so the next load starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CALDEZO.IO;
using CALDEZO;
using TMPro;
using static Analytics;
using static Services;
using Sirenix.OdinInspector;
using MoreMountains.NiceVibrations;
using UnityEngine.Events;
using Helpshift;
using com.adjust.sdk;
using PlayFab;
using PlayFab.ClientModels;



public class Match : SerializedMonoBehaviour 
{
    /// <summary>
    /// Static, so the nickname survives scene reloads; Awake loads it from the Nickname pref and
    /// SavePlayerNickname updates it.
    /// </summary>
    public static string nickname = string.Empty;
    public static bool firstSessionMatch = true;
    /// <summary>
    /// Filled asynchronously by GetBotNameList with the raw NameList title-data string; null until
    /// that request succeeds.
    /// </summary>
    public static string nameListString;

    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private TextMeshProUGUI modeTxt;

    [SerializeField] private SkinsConfig skinsConfig;
    /// <summary>
    /// SetLobbySkin indexes these with the saved skin names, so every selectable skin type needs an
    /// entry.
    /// </summary>
    [SerializeField] private Dictionary<BoatSkinType, GameObject> lobbyBoatSkins = new Dictionary<BoatSkinType, GameObject>();
    [SerializeField] private Dictionary<SharkSkinType, GameObject> lobbySharkSkins = new Dictionary<SharkSkinType, GameObject>();

    [SerializeField] private MatchmakingUI ui;
    [SerializeField] private Camera main;
    [SerializeField] private GameObject initialGeometry;
    [SerializeField] private AudioSource lobbyMusic;
    [SerializeField] private AudioManager musicManager;
    [SerializeField] private GameObject jawsProp;
    [SerializeField] private SettingsPanel settings;
    [SerializeField] private SceneReferences sceneReferences;
    [SerializeField] private Matchmaking matchmaking;
    [SerializeField] private GameObject lobbyDroidShark;
    [SerializeField] private GameObject lobbyMacShark;
    /// <summary>
    /// Holds the models currently shown, so the next SetLobbySkin can hide them.
    /// </summary>
    List<GameObject> skinsInLobby = new List<GameObject> ();

    [SerializeField] private BreachUI.ToggleAction hunterToggle;
    [SerializeField] private BreachUI.ToggleAction jawsToggle;
    [SerializeField] private BreachUI.ToggleAction kingToggle;
    [SerializeField] private BreachUI.ToggleAction localToggle;

    [SerializeField] private Button hunterBtn;
    [SerializeField] private Button jawsBtn;
    [SerializeField] private Button kingBtn;
    [SerializeField] private Button localBtn;
    /// <summary>
    /// Saved as First5 and advanced at each solo match start while it is at most easySharkGames.
    /// </summary>
    public int firstFive = 0;
    public GameConfig gameConfig;
    public GameMode mode;

	/// <summary>
	/// Static and set from the PlayFab A/B result, so it is false until that result arrives and
	/// then persists across scene reloads.
	/// </summary>
	public static bool usePlayerSkills = false;
    /// <summary>
    /// Guards ClientStarted so its body runs once per instance.
    /// </summary>
    private bool called = false;

    public string SharkSkin { get; set; }

    public string BoatSkin { get; set; }

    public Camera CameraMain { get { return main; } }

    public SceneReferences SceneReferences { get { return sceneReferences; } }

    public bool UsePlayerSkills {get {return usePlayerSkills;}}

    #region UnityMethods
    void Awake()
    {
        Input.multiTouchEnabled = false;

        // Elapsed time from the saved loading timestamp to now, rounded to hundredths: 12.347 s is
        // stored as "12.35" under InitialLoadTime.
        string loadingString = Prefs.GetString("LoadingTimeStamp");
        if (!string.IsNullOrEmpty(loadingString))
        {
                      
            
            var loadingTime = System.DateTime.Parse(loadingString);
            var timeDifference = System.Math.Round((System.DateTime.UtcNow - loadingTime).TotalSeconds, 2);
            
            Prefs.SetString("InitialLoadTime", timeDifference.ToString());
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MMVibrationManager.iOSInitializeHaptics();
        }

        if (!Service.Purchasing.IsInitialized())
        {
            Service.Purchasing.InitializePurchasing();
        }
        
        // Subscribed before any login starts here, so an early title-data event is not missed.
        Account.TitleDataRecieved += OnTitleDataRecieved;
        if (!Account.isLoggedIn) {
            Account.LoginWithDeviceId (PlayFabLoginSuccess, PlayFabLoginError);
        }

        settings.Init();

        
        //Grab the player nickname to show in the input feild
        if (Prefs.HasKey("Nickname"))
        {
            nickname = Prefs.GetString("Nickname");
            inputField.text = nickname;
        }

        if (Prefs.HasKey("First5")){
            firstFive = Prefs.GetInt("First5");
        }
        else{
            Prefs.SetInt("First5", firstFive);
        }

        // GameLogic and Matchmaking get their references before ui.Init, so the UI receives an
        // already wired matchmaking object.
        GameLogic.sceneRefs = sceneReferences;

        matchmaking.match = this;

        matchmaking.gameConfig = gameConfig;

        ui.Init(matchmaking);

        // Each ad-ending outcome restores audio. These are subscribed before the interstitial
        // below is shown, so its close is caught.
        Service.Ads.RewardedVideoAdWatchedSuccessfully += musicManager.UnmuteEverything;
        Service.Ads.InterstitialAdClosed += musicManager.UnmuteEverything;
        Service.Ads.RewardedVideoAdClosed += musicManager.UnmuteEverything;
        Service.Ads.RewardedVideoAdShowFailed += musicManager.UnmuteEverything;

    // The interstitial shows only when GameLogic asks for one and ads were not bought off; audio
    // stays muted until one of the handlers above fires.
    if (GameLogic.showInterstitialAd && !Progress.PurchasedNoAds)
    {
      Service.Ads.ShowInterstitialAd();
      musicManager.MuteEverything();
    }

    inputField.onEndEdit.AddListener(SavePlayerNickname);

        // MatchStarting gets two handlers: this one removes the lobby scenery, and the next
        // records timing and stops lobby audio.
        matchmaking.MatchStarting += () => Destroy(initialGeometry);

        // A Bolt server still running when the lobby loads is shut down.
        if (BoltNetwork.isRunning && BoltNetwork.isServer)
            BoltLauncher.Shutdown();

        // stop lobby BGM once match is actually starting
        matchmaking.MatchStarting += () => {
            // Seconds from LobbyTimeStamp to match start, rounded to two decimals, are sent as the
            // match load time.
            if (Prefs.HasKey("LobbyTimeStamp")){
                System.DateTime loadTime = System.DateTime.Parse(Prefs.GetString("LobbyTimeStamp"));
                System.TimeSpan difference = System.DateTime.UtcNow - loadTime;
                float roundedTime = (float)System.Math.Round(difference.TotalSeconds,2);
                Analytics.AppEvents.MatchLoadTime(roundedTime);
            }
            
            //check if first five
            if (firstFive <= gameConfig.gameData.Match.easySharkGames && Matchmaking.IsPartyMode == false)
            {
                firstFive++;
                Prefs.SetInt("First5", firstFive);
            }
            
            lobbyMusic.Stop ();
            jawsProp.SetActive (false);
        };
        
        Service.Progress.InitializeGameData();
        StartCoroutine(WaitForPlayFabLogin());

        // iOS gets the Mac model for DeviceJaws and every other platform the Droid model,
        // overriding any serialized value.
        lobbySharkSkins[SharkSkinType.DeviceJaws] = Application.platform == RuntimePlatform.IPhonePlayer ? lobbyMacShark : lobbyDroidShark;
    }
    
    public void Start()
	{
        // Restores the mode saved by SetGameMode, or Classic when none is saved. Each branch turns
        // on that mode's toggle, disables its button and runs the toggle's next action; unknown
        // values fall back to the Jaws toggle.
        GameMode mode = !Prefs.HasKey("SelectedGameMode") ? GameMode.Classic : (GameMode)Prefs.GetInt("SelectedGameMode");
        Debug.Log("MOOOoooooooooooooooooooOODDEEEEEEE" + mode);
		switch (mode)
		{
		case GameMode.SharkOnly:
            jawsToggle.toggleOn = true;
			jawsBtn.interactable = false;
			jawsToggle.CallNextToggleableAction();
			break;
		case GameMode.BoatOnly:
			hunterToggle.toggleOn = true;
			hunterBtn.interactable = false;
			hunterToggle.CallNextToggleableAction();
			break;
		case GameMode.Classic:
			kingToggle.toggleOn = true;
			kingBtn.interactable = false;
			kingToggle.CallNextToggleableAction();
			break;
		case GameMode.Local:
			localToggle.toggleOn = true;
			localBtn.interactable = false;
			localToggle.CallNextToggleableAction();
			break;
		default:
			jawsToggle.toggleOn = true;
			jawsBtn.interactable = false;
			jawsToggle.CallNextToggleableAction();
			break;
		}
	}

    /// <summary>
    /// Waits for Account.isLoggedIn with a 3-second limit passed in. The calls after it are not
    /// gated on login having succeeded.
    /// </summary>
    IEnumerator WaitForPlayFabLogin()
    {
        yield return new WaitUntilWithTimeout(() => Account.isLoggedIn, 3f);
        Service.Progress.GetConsecutiveDays();
        ABTesting_Skills();
    }

	public void SetGameMode(int newMode)
	{
		// Values outside GameMode fall to the default branch and show the King of the Sea label.
		mode = (GameMode)newMode;
		switch (mode)
		{
		case GameMode.SharkOnly:
			modeTxt.text = GetTranslationByID(LocalizationTab.GameModes, "Btn_Jaws");
			break;
		case GameMode.BoatOnly:
			modeTxt.text = GetTranslationByID(LocalizationTab.GameModes, "Btn_Hunter");
			break;
		case GameMode.Classic:
			modeTxt.text = GetTranslationByID(LocalizationTab.GameModes, "Btn_KingOfTheSea");
			break;
		case GameMode.Local:
			modeTxt.text = GetTranslationByID(LocalizationTab.GameModes, "Btn_Local");
			break;
		default:
			modeTxt.text = GetTranslationByID(LocalizationTab.GameModes, "Btn_KingOfTheSea");
			break;
		}

		// Saved as the raw int, which Start casts back on the next lobby load.
		Prefs.SetInt("SelectedGameMode", newMode);
		SetLobbySkin();
	}

	public void SetLobbySkin()
	{
		// Hides the models shown before, then empties the list: RemoveAll drops every entry whose
		// object still exists.
		foreach (GameObject obj in skinsInLobby)
		{
			obj.SetActive(false);
		}
		skinsInLobby.RemoveAll(s => s.gameObject);
		// Reloads the selected skin names from prefs before the lookup. Enum.Parse throws on a
		// name that is not an enum member, and the dictionary indexer throws when the type has no
		// lobby model.
		SavePlayerSkins();
		var boatSkin = lobbyBoatSkins[(BoatSkinType)System.Enum.Parse(typeof(BoatSkinType), BoatSkin)];
		var sharkSkin = lobbySharkSkins[(SharkSkinType)System.Enum.Parse(typeof(SharkSkinType), SharkSkin)];
		boatSkin.SetActive(true);
		sharkSkin.SetActive(true);
		skinsInLobby.Add(boatSkin);
		skinsInLobby.Add(sharkSkin);
	}

    /// <summary>
    /// Removes the handlers added in Awake so ad and account events stop calling into this
    /// destroyed object.
    /// </summary>
    void OnDestroy()
    {
        Account.TitleDataRecieved -= OnTitleDataRecieved;
        Service.Ads.RewardedVideoAdWatchedSuccessfully -= musicManager.UnmuteEverything;
        Service.Ads.InterstitialAdClosed -= musicManager.UnmuteEverything;
        Service.Ads.RewardedVideoAdClosed -= musicManager.UnmuteEverything;
        Service.Ads.RewardedVideoAdShowFailed -= musicManager.UnmuteEverything;
        // overly safe stuff, should probably not be necessary

        foreach (BoltEntity entity in FindObjectsOfType<BoltEntity>())
            Destroy(entity.gameObject);

        // Static match state is cleared, and the pickup and player collections are replaced with
        // new empty ones, so the next scene starts with no entries from this one.
        GameLogic.currentPlayers.Clear();
        GameLogic.gameData = null;
        GameLogic.sceneRefs = null;

        GameLogic.infoDisplays.Clear();
        GameLogic.pickUpsInScene.Clear();
        GameLogic.pickUpsInScene = new Dictionary<string, PickUpID>();

        PlayerObjectRegistry.players.Clear();
        PlayerObjectRegistry.players = new List<PlayerObject>();

        // Requests an IronSource interstitial load as the lobby is torn down.
        IronSource.Agent.loadInterstitial();

        
    }

    #endregion UnityMethods

    void PlayFabLoginSuccess(LoginResult result)
    {
    	//check for legacy userdata (old savedata purge)
	    var userDataResult = result.InfoResultPayload.UserData;
        // Any stored PlayFab user data marks a returning player; with none, new retention logging
        // starts.
        var returningPlayer = userDataResult.Count > 0;
        if (!returningPlayer)
        {
            Service.Analytics.CommenceInitialRetentionLogs();
        }
        else
        {
            Service.Analytics.InitialRetentionContinue(userDataResult);
        }

        // A pending GDPR acceptance is reported once, then cleared so later logins don't report it
        // again.
        if (GDPRAcceptance.Accepted)
        {
            Analytics.EULA.Accepted(GDPRAcceptance.Accepted);
            GDPRAcceptance.Accepted = false;
        }

        //helpshift login
        string shiftId = SystemInfo.deviceUniqueIdentifier;
        // Helpshift identity uses DeviceIDManager's id on iOS and Unity's device identifier on
        // other platforms.
        if (Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            shiftId = DeviceIDManager.GetDeviceID ();
        }
        else if (Application.platform == RuntimePlatform.Android) 
        {
            shiftId = SystemInfo.deviceUniqueIdentifier;
        }
        HelpshiftSdk helpshift = HelpshiftSdk.getInstance();
        HelpshiftUser user = new HelpshiftUser.Builder(shiftId, "").build();
        helpshift.login(user);

        //new playfab account
        if (result.NewlyCreated)
        {
            AccountInfo.Created();
            AccountInfo.FreshInstall();
        }

        // Runs once per prefs store, since the flag is set on the first successful login. Local
        // progress is merged only for accounts that already hold user data, then pushed to
        // PlayFab.
        if (!Prefs.GetBool("HasFirstPlayFabLogin"))
        {
            //lets merge the progress from prefs and playfab (if neccessary)
            if (returningPlayer)
            {
                Service.Progress.MergePrefsAndPlayFab(userDataResult);
            }
            
            Prefs.SetBool("HasFirstPlayFabLogin", true);
            Service.Progress.UpdatePlayfabUserData();
        }
        
        //playfab inventory is the authority
        Service.Progress.MergePlayFabInventory(result.InfoResultPayload.UserInventory);
        
        //let's finally init adjust
        InitAdjust();

        //send any adjust callbacks we need based on total matches played
        if (Prefs.HasKey("TotalMatches"))
        {
            int totalMatches = Prefs.GetInt("TotalMatches");
            // Only one round is logged per login, and round two is checked first. With 35 matches
            // and only RoundTwoComplete set, round one is logged; with 30 and neither set, only
            // round two is.
            if (totalMatches >= 30 && !Prefs.HasKey("RoundTwoComplete"))
            {
                Analytics.LogAdjustRoundTwo();

            }
            else if (totalMatches >= 6 && !Prefs.HasKey("RoundOneComplete"))
            {
                Analytics.LogAdjustRoundOne();
            }
        }
    }

    private void InitAdjust()
    {
        AdjustConfig config = new AdjustConfig(
            "YOUR_ADJUST_APP_TOKEN",
            AdjustEnvironment.Production);
        config.setLogLevel(AdjustLogLevel.Verbose);
        config.setEventSuccessDelegate(EventSuccessCallback, "Adjust");
        Adjust.start(config);
    }

    /// <summary>
    /// Marks a round done once Adjust confirms an event with a matching callback id;
    /// PlayFabLoginSuccess checks these keys before sending again.
    /// </summary>
    public void EventSuccessCallback(AdjustEventSuccess eventSuccessData)
    {
        if (eventSuccessData.CallbackId == "RoundOneComplete")
        {
            Prefs.SetBool("RoundOneComplete", true);
        }
        if (eventSuccessData.CallbackId == "RoundTwoComplete")
        {
            Prefs.SetBool("RoundTwoComplete", true);
        }
    }


    void PlayFabLoginError (PlayFabError error)
    {
        Debug.LogWarning("Playfab error: " + error.GetFormattedError());
    }

    public void GetBotNameList () {
        List<string> names = new List<string> ();
        // Only the NameList key is requested, and its raw value is stored without parsing.
        names.Add ("NameList");

        //gets data for bot names
        GetTitleDataRequest request = new GetTitleDataRequest ();
        request.Keys = names;
        PlayFabClientAPI.GetTitleData (request,(result) => 
        {
            nameListString = result.Data["NameList"];
        },
        (error) => 
        {
            Debug.Log (error.GenerateErrorReport ());
        });
    }

    public void ContinueButtonClicked ()
    {

        if (GameLogic.infoDisplays.Count > 0)
        {
            foreach (var info in GameLogic.infoDisplays)
            {
                Destroy(info);
            }
        }

        // Only the first child of the reward holder is removed.
        if (sceneReferences.MatchCanvas.RewardedAdReferences.rewardHolder.childCount > 0) {
            Destroy(sceneReferences.MatchCanvas.RewardedAdReferences.rewardHolder.GetChild(0).gameObject);
        }
        //back to menu scene
            
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            // Releases the haptics initialised for iOS in Awake.
            MMVibrationManager.iOSReleaseHaptics();
        }

        // On a server, the scene change goes through Bolt; otherwise only this client loads Menu.
        if (BoltNetwork.isServer) {
            BoltNetwork.LoadScene ("Menu");
        } else {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        }
    }

	public void ClientStarted()
	{
		// Later calls do nothing, so ui.EnableMatch runs once.
		if (!called)
		{
			StartCoroutine(Load());
			called = true;
			ui.EnableMatch();
		}
	}

	IEnumerator Load()
	{
		yield return new WaitForSeconds(0.8f);
	}

    public void SavePlayerNickname(string name)
    {
        nickname = name;
        //Save the player name as a pref
        Prefs.SetString("Nickname", nickname);
    }

	public void SavePlayerSkins()
	{
		// Loads the saved selections into SharkSkin and BoatSkin, defaulting to Jaws and
		// RedFishingBoat when no pref exists.
		SharkSkin = Prefs.HasKey("SelectedSharkSkin") ? Prefs.GetString("SelectedSharkSkin") : SharkSkinType.Jaws.ToString();
		BoatSkin = Prefs.HasKey("SelectedBoatSkin") ? Prefs.GetString("SelectedBoatSkin") : BoatSkinType.RedFishingBoat.ToString();
	}

    public List<string> GetBotNamesLocal () {
        return gameConfig.gameData.Match.botNameList;
    }

    public SkinsConfig GetSkinsConfig() {
        return skinsConfig;
    }

    public void OnTitleDataRecieved(Dictionary<string, string> data) {

        // When the GameData key exists, gameConfig.gameData is replaced wholesale with the parsed
        // JSON. Other keys are ignored, and a null dictionary only logs an error.
        if (data != null) {
            if (data.ContainsKey("GameData")) {
                gameConfig.gameData = JsonUtility.FromJson<GameData>(data["GameData"]);

                Debug.Log("<<<<<<<<<<<<<<<Set Game Data Locally>>>>>>>>>>>>>>>>>>>");
            }
        }
        else {
            Debug.LogError("Error: Title data was not recieved");
        }
    }

    public void ABTesting_Skills () {
        //Read Use Player Skills Based on Playfab CS 
        Account.GetABTestingData("UsePlayerSkills", OnABGroupsResult, OnErrorShared);
    }

    void OnABGroupsResult(ExecuteCloudScriptResult result) {
        if (result.Error == null) {
            Debug.Log (result);
            Debug.Log (result.FunctionResult);
			// Only the exact strings true and false are parsed; any other result turns skills off,
			// and a script error leaves the current value unchanged.
			if(result.FunctionResult.ToString() == "true" || result.FunctionResult.ToString() == "false")
			{
				Debug.Log("<color=green>Read skills ab info</color>");
				bool.TryParse(result.FunctionResult.ToString(), out usePlayerSkills);
			}
			else
				usePlayerSkills = false;
            Debug.Log ("Player skills are turned: " + usePlayerSkills);
        } else {
            Debug.Log ("Could not find your keys: " + result.Error.Message);
        }
    }



    void OnErrorShared(PlayFabError error) {
        Debug.Log (error.GenerateErrorReport());
    }
}
