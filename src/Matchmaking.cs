/*
 * Runs the networking flow from menu to match. A quick search rolls between hosting and joining,
 * and a code lobby hosts as "Room"+code or joins the session with that name. Refused or failed
 * connections fall back to Bolt single player. Bolt callbacks move things along: BoltStartDone
 * advertises the host or starts the quick countdown, SessionListUpdated picks a session to join,
 * and Connected, the countdown or the timeouts lead into StartMatch, which hands the game config
 * to ServerCallbacks or ClientCallbacks. Shared flags record the current phase, StopMatchmaking
 * resets them, and isPlaying makes ConnectRequest refuse late joiners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bolt;
using Bolt.Matchmaking;
using I2.Loc;
using CALDEZO;
using static CALDEZO.GameRules;
using CALDEZO.IO;
using UdpKit;
using UdpKit.Platform.Photon;
using udpkit.platform.photon;
using udpkit.platform.photon.photon;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// The Bolt attribute makes Bolt create this listener itself, limited to the named scene.
/// </summary>
[BoltGlobalBehaviour("MatchLevel")]
public class Matchmaking : GlobalEventListener
{
    /// <summary>
    /// These are honoured only in the editor and only when no netMode argument is given. If both
    /// are set, forceServer wins.
    /// </summary>
    [SerializeField]
    private bool forceServer, forceClient;

    [HideInInspector]
    public GameConfig gameConfig;

    /// System events
    public event Action MatchmakingStarted;

    public event Action MatchStarting;

    /// <summary>
    /// The bool is true for errors (lobby full, server not found, refused) and false for progress
    /// text (time left, server created).
    /// </summary>
    public event Action<string, bool> StatusUpdated;
    public event Action<BoltConnection> PlayerConnected;
    public event Action ConnectedToServer;
    public event Action PlayerDisconnectedFromServer;
    public event Action<BoltConnection> PlayerDisconnected;

    private bool isQuick;
    private bool acceptsConnections;
    /// <summary>
    /// This is static so that IsPartyMode can be read without an instance. StartAsServer sets it;
    /// StartAsClient, SinglePlayer, StopMatchmaking and Awake clear it.
    /// </summary>
    private static bool isServer;
    private bool isPlaying, isLocal, didStart, isSinglePlayer;
    public static bool isDebug;

    /// <summary>
    /// This is created only by QuickServerRoutine; Connected restarts it on each join.
    /// </summary>
    private Cooldown countdown;
    /// <summary>
    /// This is the once-a-second status subscription from QuickServerRoutine.
    /// </summary>
    private IDisposable obs;

    /// <summary>
    /// This is true from StartAsServer or StartAsClient until a quick host's wait ends,
    /// StartMatchAsServer runs or StopMatchmaking runs.
    /// </summary>
    public bool IsMatchmaking { get { return acceptsConnections; } }

    public static bool IsPartyMode { get { return isServer; } }

    private ServerCallbacks serverCallbacks;

    private string serverCode = string.Empty;

    private float RandomServerChance = 2f;

    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            Debug.Log("Got paused Matchmaking");
        }
        else
        {
            Debug.Log("Got unzpaused Matchmaking");
        }
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // The platform and prefab pool are set here, before any BoltLauncher start can run.
        BoltLauncher.SetUdpPlatform(new PhotonPlatform(new PhotonPlatformConfig()
        {
            AppId = "YOUR_PHOTON_APP_ID" // udpkit app id assigned to you by the Emerald Photon Exchange.
        }));
        BoltNetwork.SetPrefabPool(new BoltPrefabPool());

        BoltLog.RemoveAll();

        // Bolt's log writers are replaced by ShutupWriter alone.
        BoltLog.Add(new ShutupWriter());

        // cfg is filled only here, with long timeouts; the Local* methods pass it to BoltLauncher.
        if (isDebug)
        {
            BoltRuntimeSettings runtimeSettings = BoltRuntimeSettings.instance;
            cfg = runtimeSettings.GetConfigCopy();
            cfg.connectionTimeout = 60000000;
            cfg.connectionRequestTimeout = 500;
            cfg.connectionRequestAttempts = 1000;

            Debug.Log("Is debug true?: " + isDebug);
            if (BoltDebugStartSettings.DebugStartIsServer)
            {
                LocalServerMatchmaking();
            }
            else if (BoltDebugStartSettings.DebugStartIsClient)
            {
                LocalClientMatchmaking();
            }

            BoltDebugStartSettings.PositionWindow();
        }
        // Statics outlive scene loads, so a flag left over from an earlier instance is cleared
        // here.
        isServer = false;
    }

    public void LocalClientMatchmaking()
    {
        isLocal = true;
        // Port 0 lets the client bind any free port; BoltStartDone then dials localHostPort.
        UdpKit.UdpEndPoint endpoint = new UdpKit.UdpEndPoint(UdpIPv4Address.Localhost, 0);
        BoltLauncher.StartClient(endpoint, cfg);
    }

    public void LocalServerMatchmaking()
    {
        isLocal = true;
        // This is the fixed port that the local client connects to in BoltStartDone.
        UdpKit.UdpEndPoint endpoint = new UdpKit.UdpEndPoint(UdpIPv4Address.Localhost, localHostPort);
        BoltLauncher.StartServer(endpoint, cfg);
    }

    public void StopMatchmaking()
    {
        // When Bolt isn't running this does nothing, and every flag keeps its value.
        if (!BoltNetwork.isRunning)
            return;

        // Stops the quick host's wait, the fallback timer and a pending StartMatch, so none goes single player.
        StopAllCoroutines();
        if (obs != null) obs.Dispose();
        BoltLauncher.Shutdown();
        isQuick = false;
        acceptsConnections = false;
        isServer = false;
        isPlaying = false;
        isLocal = false;
        didStart = false;
        isSinglePlayer = false;
        // Clearing isDebug stops a later Awake from auto-starting a debug session.
        isDebug = false;
    }

    public void StartQuickMatchmaking()
    {
        isQuick = true;
        if (MatchmakingStarted != null)
        {
            MatchmakingStarted();
        }
        // Random.value lies in 0..1 inclusive. With a chance of 0.3, a roll of 0.25 hosts and a
        // roll of 0.7 joins. A chance of exactly 1 always hosts.
        float roll = Random.value;
        // This path returns before the fallback timer starts; any value other than client or
        // server starts nothing.
        if (CommandLineArgsParser.HasArg("netMode"))
        {
            var arg = CommandLineArgsParser.Parse("netMode");
            if (arg == "client")
                StartAsClient();
            else if (arg == "server")
                StartAsServer();

            return;
        }
        if (forceClient || forceServer)
        {
            if (Application.isEditor)
            {
                if (forceServer)
                {
                    StartAsServer();
                }
                else if (forceClient)
                {
                    StartAsClient();
                }

                return;
            }
        }
        // A chance above 1 skips networking entirely. Nothing is running yet, so SinglePlayer is
        // told not to shut Bolt down.
        if (gameConfig.gameData.MatchMaking.randomServerChance > 1)
        {
            SinglePlayer(false);
        }
        else
        {
            if (roll <= gameConfig.gameData.MatchMaking.randomServerChance)
            {
                StartAsServer();
            }
            else
            {
                StartAsClient();
            }
        }
        // After SinglePlayer the timer is harmless, because CheckTimeElapsed checks
        // isSinglePlayer.
        StartCoroutine(CheckTimeElapsed());
    }

    private IEnumerator CheckTimeElapsed()
    {
        yield return new WaitForSeconds(4);
        // didStart is set only by BoltStartDone, so a host or client whose start hasn't finished
        // within 4 seconds is moved to single player.
        if (!didStart && !isSinglePlayer)
        {
            SinglePlayer();
        }
    }

    /// <summary>
    /// shutdown stops a running host or client first. isServer is cleared before the shutdown, so
    /// BoltShutdownCompleted does not send the player back to the menu.
    /// </summary>
    public void SinglePlayer(bool shutdown = true)
    {
        isServer = false;
        didStart = false;
        isPlaying = false;
        isSinglePlayer = true;
        if (shutdown)
        {
            BoltLauncher.Shutdown();
        }
        BoltLauncher.StartSinglePlayer();
        StartCoroutine(StartMatch());
    }

    public void ConnectToServerViaCode(string code)
    {
        Debug.Log("Connecting!");
        // If this instance is already a client, StartAsClient does nothing, but the next session
        // list update matches the new code.
        serverCode = code;
        didStart = false;
        isPlaying = false;
        StartAsClient();
    }

    public string StartAsServer()
    {
        Debug.Log("Started as server");
        isServer = true;
        didStart = false;
        isPlaying = false;
        acceptsConnections = true;
        BoltLauncher.StartServer();
        // The int overload of Random.Range excludes its upper bound, so the code falls in
        // 1000–9998. BoltStartDone advertises "Room"+code once the host is up.
        serverCode = Random.Range(1000, 9999).ToString();

        return serverCode;
    }

    public void StartMatchAsServer()
    {
        Debug.Log(string.Format("Is Server? {0}", BoltNetwork.isServer));
        // This closes the lobby, but ConnectRequest only refuses joiners after StartMatch sets
        // isPlaying a few frames later.
        acceptsConnections = false;
        StartCoroutine(StartMatch());
    }

    private void StartAsClient()
    {
        // The guard stops a second call from relaunching Bolt while it already runs as a client.
        if (!BoltNetwork.isClient)
        {
            didStart = false;
            isPlaying = false;
            isServer = false;

            acceptsConnections = true;
            BoltLauncher.StartClient();
        }
    }

    #region Quickies

    /// <summary>
    /// A quick host waits until the countdown ends, and each join restarts it. It then plays with
    /// whoever joined, or alone if nobody did.
    /// </summary>
    private IEnumerator QuickServerRoutine()
    {
        countdown = new Cooldown(gameConfig.gameData.MatchMaking.serverSearchTime, true);
        obs =
            Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(
                _ =>
                {
                    var s = string.Format("Time left {0}", (int)countdown.TimeRemaining);
                    if (StatusUpdated != null)
                    {
                        // Ceil rounds the display up: with 3.2 s left it shows "Time Left: 4",
                        // while the log's int cast shows 3.
                        StatusUpdated(string.Format("Time Left: {0}", Mathf.Ceil(countdown.TimeRemaining)), false);
                    }
                    Debug.Log(string.Format("Elapsed {0}", s));
                });
        // The name doesn't start with "Room", which is what quick clients in SessionListUpdated
        // look for.
        BoltNetwork.SetServerInfo("Quick" + Guid.NewGuid().ToString().Substring(0, 5), null);
        // Clearing acceptsConnections, for example through StartMatchAsServer, ends the wait
        // early.
        yield return new WaitWhile(() => (countdown.IsCoolingDown() && acceptsConnections));
        acceptsConnections = false;
        if (BoltNetwork.connections.Any())
        {
            StartCoroutine(StartMatch());
        }
        else
        {
            SinglePlayer();
        }
        // Disposed after the wait ends (or by StopMatchmaking), so the once-a-second status updates run for the whole
        // countdown.
        obs.Dispose();
    }

    #endregion Quickies

    #region Challenges

    public void StartDevMatch()
    {
        // didStart is set so that StartMatch's wait for it passes at once.
        didStart = true;
        StartCoroutine(WaitForPlayers());
    }

    private IEnumerator WaitForPlayers()
    {
        while (!BoltNetwork.connections.Any())
        {
            yield return null;
        }
        yield return new WaitForSeconds(3);
        StartCoroutine(StartMatch());
    }

    #endregion Challenges

    /// <summary>
    /// A session is joinable below this count; at or above it, a code lobby is reported full.
    /// </summary>
    public const int MaxPlayers = 8;

    private const float QuickServerWaitTime = 6f;
    /// <summary>
    /// With 0, a quick client goes single player on the first session list update that has no
    /// match.
    /// </summary>
    private const int QuickSessionPollingAttempts = 0;
    private const ushort localHostPort = 60668;
    private BoltConfig cfg;

    /// <summary>
    /// Three frames pass before isPlaying is set, and from then on ConnectRequest refuses joiners.
    /// </summary>
    private IEnumerator StartMatch()
    {
        // Wait a couple frames for all the characters to spawn
        yield return null;
        yield return null;
        yield return null;
        isPlaying = true;
        // The wait for BoltStartDone applies only while MatchStarting has subscribers; with none,
        // the loop breaks at once.
        while (!didStart)
        {
            if (MatchStarting != null)
            {
                yield return null;
            }
            else { break; }
        }
        // Single player takes the host branch, so it sets up ServerCallbacks just as a host does.
        if (BoltNetwork.isServer || isSinglePlayer)
        {
            // An existing ServerCallbacks (in the scene or made by Bolt) is reused; either way it gets
            // the config here.
            if (serverCallbacks == null)
            {
                serverCallbacks = FindObjectOfType<ServerCallbacks>();
            }
            if (serverCallbacks == null)
            {
                serverCallbacks = gameObject.AddComponent<ServerCallbacks>();
            }
            serverCallbacks.Init(gameConfig);

            yield return null;
            yield return null;
            yield return null;
            if (MatchStarting != null)
            {
                MatchStarting();
            }
            // match is read only after MatchStarting has fired, so handlers of that event can
            // still set it.
            serverCallbacks.match = match;
            serverCallbacks.InitializeMatch(match.mode);
        }
        else
        {
            // Clients don't keep this reference; it is looked up again on each match start.
            var clientCallbacks = FindObjectOfType<ClientCallbacks>();
            if (clientCallbacks != null)
            {
                clientCallbacks.Init(gameConfig);
            }
            else
            {
                Debug.LogError("COULDN'T FIND CLIENTCALLBACKS!!!!!!!!!!");
            }
            if (MatchStarting != null)
            {
                MatchStarting();
            }
        }
    }

    public Match match;

    private int quickCount;

    public override void SessionListUpdated(Map<Guid, UdpSession> sessionList)
    {
        // Hosts ignore session lists, because they never join.
        if (isServer)
            return;

        Debug.Log("Rooms available: " + BoltNetwork.SessionList.Count);
        foreach (var session in BoltNetwork.SessionList)
        {
            var sesh = session.Value;
            if (sesh.Source != UdpSessionSource.Photon)
            {
                continue;
            }
            var photonSession = sesh as PhotonSession;
            Debug.Log(string.Format("Room available: {0} / {1} - Name: {2}", photonSession.ConnectionsCurrent, MaxPlayers, photonSession.HostName));
            if (photonSession.ConnectionsCurrent < MaxPlayers)
            {
                // Quick clients take any session whose name doesn't begin with "Room"; code
                // clients take only "Room"+serverCode. The first fitting session with room is the
                // one joined.
                if ((isQuick && !photonSession.HostName.StartsWith("Room")) ||
                    (!isQuick && photonSession.HostName.Equals("Room" + serverCode)))
                {
                    StartCoroutine(CheckSessionState(photonSession));
                    Debug.Log("Client connecting to server " + photonSession.HostName);

                    // Missing skins fall back to defaults; the nickname is sent as stored, even if
                    // empty.
                    var selectedSharkSkin = Prefs.GetString("SelectedSharkSkin");
                    var selectedBoatSkin = Prefs.GetString("SelectedBoatSkin");
                    var playerName = Prefs.GetString("Nickname");

                    if (string.IsNullOrEmpty(selectedSharkSkin))
                        selectedSharkSkin = "Jaws";

                    if (string.IsNullOrEmpty(selectedBoatSkin))
                        selectedBoatSkin = "RedFishingBoat";

                    BoltNetwork.Connect(photonSession, new SkinToken()
                    {
                        sharkSkin = selectedSharkSkin,
                        boatSkin = selectedBoatSkin,
                        pName = playerName
                    });

                    // Returning here makes each update connect to at most one session.
                    return;
                }
            }

            // Example: with code 4821, "Room4821" holding 8 connections is not joined, and
            // LobbyFull is reported.
            if (!isQuick && photonSession.HostName.Equals("Room" + serverCode) && photonSession.ConnectionsCurrent >= MaxPlayers)
            {
                if (StatusUpdated != null)
                {
                    StatusUpdated(ScriptLocalization.LocalMultiplayer.Txt_LobbyFull + ": " + serverCode, true);
                }
                return;
            }
        }
        // Code clients keep waiting for later updates after this message; only quick clients give
        // up below.
        if (!isQuick)
        {
            if (StatusUpdated != null)
            {
                StatusUpdated(ScriptLocalization.LocalMultiplayer.Txt_ServerNotFound + ": " + serverCode, true);
            }
        }
        // The post-increment compares before counting up. With a limit of 2, the first two misses
        // return and the third goes single player.
        if (quickCount++ < QuickSessionPollingAttempts && isQuick)
        {
            return;
        }
        if (isQuick)
        {
            SinglePlayer();
        }
    }

    private IEnumerator CheckSessionState(PhotonSession session)
    {
        // Polls IsOpen once per frame and ends once the session reports closed.
        var isAlive = true;
        while (isAlive)
        {
            isAlive = session.IsOpen;
            yield return null;
        }
    }

    public override void BoltStartBegin()
    {
        // Token classes must be registered before any token is sent or read, so both hosts and
        // clients do it as Bolt starts.
        BoltNetwork.RegisterTokenClass<RoomProtocolToken>();
        BoltNetwork.RegisterTokenClass<SkinToken>();
    }

    public override void BoltStartDone()
    {
        // Setting didStart cancels CheckTimeElapsed's fallback and releases StartMatch's wait.
        didStart = true;
        if (BoltNetwork.isServer)
        {
            if (isLocal)
            {
                StartCoroutine(WaitForClients());
            }
            else
            {
                // isSinglePlayer is excluded here so that a single-player start never opens the
                // quick countdown.
                if (isQuick && !isSinglePlayer)
                {
                    StartCoroutine(QuickServerRoutine());
                }
                else
                {
                    BoltNetwork.SetServerInfo("Room" + serverCode, new RoomProtocolToken() { status = "blah" });
                    if (StatusUpdated != null)
                    {
                        StatusUpdated(ScriptLocalization.LocalMultiplayer.Txt_ServerCreated, false);
                    }
                }
            }
        }
        else if (BoltNetwork.isClient)
        {
            if (isLocal)
            {
                BoltNetwork.Connect(localHostPort);
            }
        }
        // DateTime.ToString uses the current culture's format, so this value must be parsed with a
        // matching culture.
        Prefs.SetString("LobbyTimeStamp", DateTime.UtcNow.ToString());
    }

    private IEnumerator WaitForClients()
    {
        // A local host waits for its first client, then 3 seconds, before starting the match.
        while (!BoltNetwork.clients.Any())
        {
            yield return null;
        }
        yield return new WaitForSeconds(3f);
        StartCoroutine(StartMatch());
    }

    public override void Connected(BoltConnection connection)
    {
        if (BoltNetwork.isServer)
        {
            // Only quick hosts restart the countdown, so each join extends the search. countdown is
            // created only in QuickServerRoutine, so it is null unless that routine ran.
            if (isQuick)
            {
                if (countdown != null)
                {
                    countdown.Restart();
                }
            }
            if (PlayerConnected != null)
            {
                PlayerConnected(connection);
            }
        }
        if (BoltNetwork.isClient)
        {
            // A client starts its match as soon as its connection is made.
            StartCoroutine(StartMatch());
            if (ConnectedToServer != null)
            {
                ConnectedToServer();
            }
        }
    }

    public override void ConnectRequest(UdpKit.UdpEndPoint endpoint, IProtocolToken token)
    {
        // Joiners are accepted until StartMatch sets isPlaying; the token is not read.
        if (isPlaying)
        {
            BoltNetwork.Refuse(endpoint);
        }
        else
        {
            BoltNetwork.Accept(endpoint);
        }
    }

    public override void Disconnected(BoltConnection connection)
    {
        if (BoltNetwork.isServer)
        {
            // Once a match has set up ServerCallbacks, it alone hears about disconnects; before
            // that, the PlayerDisconnected event does.
            if (serverCallbacks != null)
            {
                serverCallbacks.PlayerDisconnected(connection);
            }
            else if (PlayerDisconnected != null)
            {
                PlayerDisconnected(connection);
            }
        }
        else
        {
            if (PlayerDisconnectedFromServer != null)
            {
                PlayerDisconnectedFromServer();
            }
            StartCoroutine(DelayRestart());
        }
    }

    private IEnumerator DelayRestart()
    {
        // Realtime waiting keeps the delay running even when timeScale is 0.
        yield return new WaitForSecondsRealtime(3f);
        StopAllCoroutines();
        SceneManager.LoadScene("Menu");
    }

    public override void SessionConnectFailed(UdpSession session, IProtocolToken token)
    {
        Debug.LogWarning("Session Connection Failed");
        BoltLauncher.Shutdown();
        // Every failure to join a session ends in single player.
        SinglePlayer();
    }

    public override void ConnectRefused(UdpEndPoint endpoint, IProtocolToken token)
    {
        Debug.LogWarning("Connection Refused");
        if (BoltNetwork.isRunning)
        {
            BoltLauncher.Shutdown();
        }
        if (StatusUpdated != null)
        {
            // A refusal also tells listeners, as an error, before switching to single player.
            StatusUpdated(ScriptLocalization.LocalMultiplayer.Txt_ConnectionRefused, true);
        }
        SinglePlayer();
    }

    public override void ConnectFailed(UdpEndPoint endpoint, IProtocolToken token)
    {
        Debug.LogWarning("Connection Failed");
        if (BoltNetwork.isRunning)
        {
            BoltLauncher.Shutdown();
        }
        SinglePlayer();
    }

    public override void BoltShutdownBegin(AddCallback cb)
    {
        // Bolt calls BoltShutdownCompleted once the shutdown has finished.
        cb(BoltShutdownCompleted);
    }

    public void BoltShutdownCompleted()
    {
        // This handles only non-quick hosts whose lobby screen is hidden, that is, a code-lobby
        // host that shuts down during a match; it returns them to the menu.
        if (!isQuick &&
            !GameLogic.sceneRefs.Lobby.activeSelf)
        {
            if (isServer)
            {
                StopAllCoroutines();
                if (PlayerDisconnectedFromServer != null)
                {
                    PlayerDisconnectedFromServer();
                }
                StartCoroutine(DelayRestart());
            }
        }
    }
}
