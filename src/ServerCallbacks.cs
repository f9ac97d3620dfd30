/*
 * Runs match setup and authoritative game events on the host; the attribute limits it to server
 * mode in the MatchLevel scene. Awake creates the server player. Start waits until match is
 * assigned from outside, then picks the shark scenario. Init must supply config before
 * InitializeMatch or any handler that reads it. InitializeMatch starts the timed coroutines and
 * fills player slots for the host, then clients, then bots through SetupPlayer. The Handle methods
 * broadcast reliable ordered Bolt events, and the OnEvent overrides apply them to scene state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bolt;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[BoltGlobalBehaviour(BoltNetworkModes.Server, "MatchLevel")]
public class ServerCallbacks : GlobalEventListener
{
    [SerializeField]
    public OnscreenJoyStick joystick;

    /// <summary>
    /// Next free player slot. SetupPlayer reads it as the index into spawn locations, player colors
    /// and PlayerScores, then advances it by one at its end.
    /// </summary>
    private int playerCount;

    /// <summary>
    /// Shared counter for both the "Swimmer_" and "PickUp_" instance ids, so every id sent from
    /// this host carries a distinct number.
    /// </summary>
    private int pickupInstanceNumber;

    [SerializeField]
    public SpawnZoneInfo spawnInfo;

    private PickUpContainerConfig container;

    UIGuidingArrow sharkPointer;

    string[] nameArray;
    List<string> nameList;
    /// <summary>
    /// Bot names already handed out; GetUniqueNameFromList checks it so no two bots share a name.
    /// </summary>
    List<string> usedNames;
    private int spawnedAmount;

    public List<GameObject> spawnedPickups;

    public DifficultySettings botDif;
    SharkScenario scenario;

    GameConfig config;

    public Match match;

    private void Awake()
    {
        PlayerObjectRegistry.CreateServerPlayer();
        spawnInfo = new SpawnZoneInfo();
        spawnedPickups = new List<GameObject>();
    }

    IEnumerator Start()
    {
        // Waits for match to be assigned from outside; the scenario reads from it, so it is not
        // set until then.
        yield return new WaitUntil(() => match != null);
        // Example: a non-party match with firstFive of 3 gets Tutorial; firstFive of 6, or any
        // party match, gets Freeplay.
        if(match.firstFive <= 5 && !Matchmaking.IsPartyMode) 
            scenario = SharkScenario.Tutorial;
        else
            scenario = SharkScenario.Freeplay;
    }

    /// <summary>
    /// Must run before InitializeMatch, SpawnPickUp, HandleSharkSelection and the disable and
    /// shark-selection receivers, because they all read config.gameData.Match.
    /// </summary>
    public void Init(GameConfig gameConfig)
    {
        config = gameConfig;
    }

    public override void Disconnected(BoltConnection connection)
    {
        Debug.Log("We have to do something here");
    }

    IEnumerator SpawnShark()
    {
        // The shark target spawns 4.5 seconds after InitializeMatch starts this coroutine, and it
        // uses whatever scenario Start has set by then.
        yield return new WaitForSeconds(4.5f);
        BoltEntity shark = BoltNetwork.Instantiate(BoltPrefabs.SharkTarget);
        //Get the behavior and set the scenario for tutorial or freeplay
        SharkTargetBehavior SharkBeha = shark.GetComponent<SharkTargetBehavior>();

        //gets the SharkArrow referece then then sharktargets transform
        if(sharkPointer!= null)
            sharkPointer.SetTarget(shark.transform); 

        SharkBeha.SetScenario(scenario);
    }

    public void InitializeMatch(GameMode mode)
    {
        // Only these two modes spawn the standalone shark target, and they return before the
        // random shark-only assignment at the end.
        bool isOffline = (mode == GameMode.FreeForAll || 
            mode == GameMode.Local);

        //Bot difficulty, read by SetupPlayer for the bots below
        int exp = PlayerPrefs.GetInt("Experience");
        // PlayerPrefs.GetInt returns 0 when "Experience" was never saved, so a fresh install gets
        // the level-0 difficulty.
        botDif = config.gameData.Match.botDifficulty.GetDifficultySettings(exp);

        GameLogic.pickUpsInScene.Clear();
        // Both tracks start together, with the proximity track playing at zero volume.
        GameLogic.sceneRefs.MusicJawsProx.volume = 0f;
        GameLogic.sceneRefs.MusicHumans.Play();
        GameLogic.sceneRefs.MusicJawsProx.Play();
        
        // Must be filled before the bot loop below, since GetUniqueNameFromList draws from
        // nameList and usedNames.
        nameList = match.GetBotNamesLocal();
        usedNames = new List<string>();

        BoltNetwork.Instantiate(BoltPrefabs.GameData);

        
        StartCoroutine(SpawnBonusBoat());

        if(isOffline){
            StartCoroutine(SpawnShark());
        }

        GameLogic.gameData.match = match;
        // The container has to be assigned before SpawnPickUp runs, and CreatePickUpEvent
        // receivers drop events while it is null.
        container = GameLogic.sceneRefs.PrefabContainer;
        StartCoroutine(SpawnPickUp());

        List<Vector3> spawnLocs = GameLogic.sceneRefs.GameStartCenter.RadialSpawnLocations(mode);
        // The host always takes slot 0, because playerCount is still zero here.
        SetupPlayer(PlayerObjectRegistry.ServerPlayer, spawnLocs[playerCount], true, false);

        sharkPointer = GameLogic.sceneRefs.OffScreenPointer;

        // The integer overload of Random.Range excludes the max, so rotation is 0 to 359 and
        // chosenLevel is a valid index into geometryList.
        GameLogic.gameData.state.LevelRotation = UnityEngine.Random.Range(0, 360);
        int chosenLevel = UnityEngine.Random.Range(0, 
                            GameLogic.gameData.geometryList.Count);

        GameLogic.gameData.state.ChosenLevel = chosenLevel;
        
        foreach(BoltConnection conn in BoltNetwork.clients)
        {
            PlayerObjectRegistry.CreateClientPlayer(conn);
            var player = PlayerObjectRegistry.GetPlayer(conn);

            SetupPlayer(player, spawnLocs[playerCount], false, false);
        }

        // Bots fill the remaining slots; with 2 connections, 5 bots are added. When every
        // connection is a client, host plus connections plus bots is eight, so spawnLocs,
        // PlayerColors and PlayerScores need at least eight entries.
        int botAmount = 7 - BoltNetwork.connections.Count();
        for(int i = 0; i < botAmount; i++)
        {
            SetupPlayer(new PlayerObject(), spawnLocs[playerCount], true, true);
        }

        // Counts every networked entity that carries a PlayerBehavior, so bots are included in the
        // analytics player total.
        int totalPlayers = BoltNetwork.entities.Count(e =>
            e.GetComponent<PlayerBehavior>() != null);

        Analytics.Match.Start(SceneManager.GetActiveScene().name, 
                            mode.ToString(), 
                            totalPlayers);
        

        if(isOffline) return;

        //If we're not offline, we select a player randomly for their first match
        int playerId = UnityEngine.Random.Range(0, 6);
        int counter = 0;
        Debug.Log(playerId);

        foreach(var entity in BoltNetwork.entities)
        {
            PlayerBehavior player;
            GameLogic.currentPlayers.TryGetValue(entity.gameObject, out player);

            if(player == null) continue;

            // SharkOnly: the first player entity found with isControlled set is marked sharkOnly,
            // then the loop stops.
            if(mode == GameMode.SharkOnly)
            {
                if(player.entity.isControlled) 
                {
                    player.sharkOnly = true;
                    break;
                }
            }
            else if(mode == GameMode.BoatOnly)
            {
                // BoatOnly: the loop skips the first playerId players that are not controlled and
                // marks the next one. For example, playerId 2 picks the third such player. If
                // there are too few, nobody is marked.
                if(!player.entity.isControlled)
                {
                    if(counter < playerId)
                    {
                        counter++;
                        continue;
                    }

                    player.sharkOnly = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the skin token for the slot, spawns the character, then writes color, name, nickname
    /// and a zero score into both the player's state and the shared score table at index
    /// playerCount.
    /// </summary>
    void SetupPlayer(PlayerObject playerObj, Vector3 startPos, bool isServer, bool isBot)
    {
        SkinToken token;

        // The host's own character takes its skins from match and its nickname from the static
        // Match.nickname.
        if(isServer && !isBot)
        {
            token = new SkinToken()
            {
                sharkSkin = match.SharkSkin,
                boatSkin = match.BoatSkin,
                pName = Match.nickname
            };
        }
        else if(isBot)
        {
            // Bots get a random shark and boat skin by enum name; pName stays unset, and a unique
            // bot name replaces the nickname further down.
            string[] sharkArrayNames = Enum.GetNames(typeof(SharkSkinType));
            string sharkType = sharkArrayNames[UnityEngine.Random.Range(0, sharkArrayNames.Count())];

            string[] boatArrayNames = Enum.GetNames(typeof(BoatSkinType));
            string boatType = boatArrayNames[UnityEngine.Random.Range(0, boatArrayNames.Count())];

            token = new SkinToken()
            {
                sharkSkin = sharkType,
                boatSkin = boatType
            };
        }
        else
        {
            // Remote clients supply their token when connecting; the explicit cast throws if the
            // connect token is not a SkinToken.
            token = (SkinToken)playerObj.connection.ConnectToken;
        }
        
        playerObj.Spawn(startPos, isBot, token);

        // Bots use their own PlayerObject's character, the host uses the registry's server player,
        // and clients are looked up by their connection.
        var character = isServer ? (isBot ? playerObj.character : PlayerObjectRegistry.ServerPlayer.character) : PlayerObjectRegistry.GetPlayer(playerObj.connection).character;

        NetworkId networkId = character.networkId;
        
        PlayerBehavior playerBehavior;
        // Requires that Spawn has already registered the character in currentPlayers; otherwise
        // playerBehavior stays null.
        GameLogic.currentPlayers.TryGetValue(character.gameObject, out playerBehavior);

        playerBehavior.startPos = startPos;
        playerBehavior.match = match;

        Color newColor = playerBehavior.colors.PlayerColors[playerCount];

        // Player numbers are 1-based. For example, slot 0 gets id 1 and the name "Player_1" in
        // both the score table and the player state.
        GameLogic.gameData.Ids.Add(networkId, playerCount+1);
        GameLogic.gameData.state.PlayerScores[playerCount].PlayerColor = newColor;
        GameLogic.gameData.state.PlayerScores[playerCount].PlayerName = "Player_" + GameLogic.gameData.Ids[networkId];
        playerBehavior.state.PlayerInfo.PlayerColor = newColor;
        playerBehavior.healthBar.gameObject.SetActive(false);

        playerBehavior.state.CanMove = false;
        playerBehavior.state.PlayerInfo.PlayerName = "Player_" + GameLogic.gameData.Ids[networkId];
        
        // Cleared for every player first, then set again for bots in the block below.
        playerBehavior.isBot = false;
        playerBehavior.state.PlayerInfo.PlayerNickname = token.pName;
        GameLogic.gameData.state.PlayerScores[playerCount].PlayerNickname = token.pName;

        //If isBot set them to that
        if(isBot)
        {
            string botName = GetUniqueNameFromList();
            GameLogic.gameData.state.PlayerScores[playerCount].PlayerNickname = botName;
            playerBehavior.state.PlayerInfo.PlayerNickname = botName;
            playerBehavior.radar.SetBotDifficulty(botDif.ratio, botDif.displacement);
            playerBehavior.isBot = true;
        }

        var skins = GameLogic.GetSharkAndBoatSkin(token, match.GetSkinsConfig());
        GameLogic.InitializePlayerBehavior(skins.Item1, skins.Item2, playerBehavior);

        // Post-increment: the score at the current slot is zeroed, then playerCount moves on to
        // the next slot.
        GameLogic.gameData.state.PlayerScores[playerCount++].PlayerScore = 0;
    }

    /// <summary>
    /// Draws random indices until it finds a name not in usedNames, then records it. It needs at
    /// least one unused name in nameList, or the loop cannot end.
    /// </summary>
    public string GetUniqueNameFromList()
    {
        int index;
        string botName;
        bool isUnused = true;        
        do {
            index = UnityEngine.Random.Range(0, nameList.Count());
            botName = nameList[index];
            isUnused = !usedNames.Contains(botName);
        } while (!isUnused);

        usedNames.Add(botName);
        return botName;
    }

    public void HandlePickup(string instanceId)
    {
        ServerPickedUpEvent evnt = ServerPickedUpEvent.Create(ReliabilityModes.ReliableOrdered);
        evnt.InstanceId = instanceId;
        evnt.Send();
    }

    /// <summary>
    /// Confirms the shark choice. The selection event goes out only if the given entity already has
    /// IsShark set. Every other player still flagged as shark is cleared.
    /// </summary>
    public void HandleSharkSelection(BoltEntity ent, float size)
    {
        PlayerBehavior sharkBeha;
        GameLogic.currentPlayers.TryGetValue(ent.gameObject, out sharkBeha);

        if(sharkBeha != null)
        {
            string playerName = sharkBeha.state.PlayerInfo.PlayerName;
            string playerNick = sharkBeha.state.PlayerInfo.PlayerNickname;

            SharkInfo sharkData = GameLogic.gameData.state.SharkData;

            // loop through the players to let everyone know who's the shark
            foreach (var entity in BoltNetwork.entities) 
            {
                PlayerBehavior player;
                GameLogic.currentPlayers.TryGetValue(entity.gameObject, out player);

                if (player == null) continue;

                if (player.state.PlayerInfo.IsShark && player == sharkBeha)
                {
                    // INIT Shark Level and health
                    SharkConfig sharkConfig = config.gameData.Match.shark;
                    sharkData.CurrentHealth = GameLogic.gameData.growingData.SharkGrowth[sharkData.SharkLevel].Health;

                    // Example: baseHealth 100, healthIncreasePerLevel 25 and SharkLevel 2 give
                    // 150.
                    int newHealth = sharkConfig.baseHealth + (sharkData.SharkLevel * sharkConfig.healthIncreasePerLevel);
                    sharkData.CurrentHealth = newHealth;
                    sharkData.PlayerName = playerName;
                    sharkData.PlayerNickname = playerNick;

                    ServerSharkSelection evnt = ServerSharkSelection.Create(ReliabilityModes.ReliableOrdered);
                    evnt.EntityToTransform = player.entity;
                    evnt.Size = size;
                    evnt.Send();
                }
                else if (player.state.PlayerInfo.IsShark)
                {
                    player.state.PlayerInfo.IsShark = false;
                }
            }
        }
        else
        {
            Debug.LogError("Error: No Shark was selected or set");
        }
    }

    public void HandleCollisionSpawner(BoltEntity player, string locations)
    {        
        SpawnPickupOnCollision evnt = SpawnPickupOnCollision.Create(ReliabilityModes.ReliableOrdered);
        evnt.Locations = locations;
        // Interpolation runs left to right, so with the counter at 10 this sends "PickUp_10,
        // PickUp_11, PickUp_12" and leaves the counter at 13.
        evnt.InstanceId = $"PickUp_{pickupInstanceNumber++}, PickUp_{pickupInstanceNumber++}, PickUp_{pickupInstanceNumber++}";
        evnt.DestroyedPlayer = player;
        evnt.Send();
    }

    public void HandleDisablePlayer(BoltEntity ent, bool eaten)
    {
        ServerDisablePlayer evnt = ServerDisablePlayer.Create(ReliabilityModes.ReliableOrdered);
        // Tells receivers whether the disable happened with less than five seconds left on the
        // game clock.
        evnt.FinalSeconds = (GameLogic.gameData.state.GameTime < 5f);
        evnt.EntityToDisable = ent;
        evnt.Eaten = eaten;
        evnt.Send();
    }

    public void HandleSharkGrowth(BoltEntity ent, float size)
    {
        ServerGrowSharkEvent evnt = ServerGrowSharkEvent.Create(ReliabilityModes.ReliableOrdered);
        evnt.EntityToGrow = ent;
        evnt.Size = size;
        evnt.Send();
    }

    #region EVENT RECEIVERS
    public override void OnEvent(ServerPickedUpEvent evnt)
    {
        // Unknown ids are ignored, such as a pickup already removed by an earlier event.
        if(!GameLogic.pickUpsInScene.ContainsKey(evnt.InstanceId))
        {
            return;
        }
        
        GameObject.Destroy(GameLogic.pickUpsInScene[evnt.InstanceId].gameObject);
        GameLogic.pickUpsInScene.Remove(evnt.InstanceId);
    }

    public override void OnEvent(SpawnPickupOnCollision evnt)
    {
        GameLogic.SpawnPickup(evnt);
    }

    public override void OnEvent(ServerDisablePlayer evnt)
    {
        // disable player w/o removing from list
        PlayerBehavior player = GameLogic.DisablePlayer(evnt, true, config.gameData.Match, this);

        // make sure that shows up in the tablet
        player.state.PlayerInfo.IsDisabled = true;
        BoatConfig boat = config.gameData.Match.boat;

        float newSpeed = boat.baseSpeed + (boat.speedIncreasePerLevel * player.state.PlayerInfo.BoatLevel);

        player.movControls.currSpeed = newSpeed * 1.25f;
        player.movControls.baseSpeed = player.movControls.currSpeed;
        player.radar.enabled = false;
    }

    IEnumerator SpawnBonusBoat()
    {
        // The bonus boat spawns once per match, after a random delay of 60 to 110 seconds.
        float time = UnityEngine.Random.Range(60f, 110f);
        yield return new WaitForSeconds(time);

        BoltEntity bonus = BoltNetwork.Instantiate(BoltPrefabs.BonusBoat);

        Transform wayGo = GameLogic.sceneRefs.BonusBoatWaypoints.transform;
        List<GameObject> waypoints = new List<GameObject>();
        for(int i = 0; i < wayGo.childCount; i++)
        {
            waypoints.Add(wayGo.GetChild(i).gameObject);
        }
        
        // Integer Random.Range, so x and z land from -500 to 499; the boat then heads for the
        // nearest child of BonusBoatWaypoints.
        bonus.transform.position = new Vector3(UnityEngine.Random.Range(-500, 500), 0, UnityEngine.Random.Range(-500, 500));
        bonus.GetComponent<BonusBoatBehavior>().GetClosestWaypoint(waypoints);
    }

    public override void OnEvent(ServerGrowSharkEvent evnt)
    {
        GameLogic.GrowShark(evnt, this);
    }

    public override void OnEvent(ServerSharkSelection evnt)
    {
        PlayerBehavior newOwner = GameLogic.SwitchToJaws(evnt, this);

        StartCoroutine(GameLogic.TurnOnTrail(newOwner, evnt.Size));

        // Set where player should find shark
        if (sharkPointer != null)
        {
            sharkPointer.SetTarget(evnt.EntityToTransform.transform);
        }

        // INIT Shark Level and health
        SharkConfig sharkConfig = config.gameData.Match.shark;
        // Example: baseSpeed 20, speedIncreasePerLevel 2 and level 3 give 26, which sets both
        // current and base speed.
        float speed = sharkConfig.baseSpeed + sharkConfig.speedIncreasePerLevel * GameLogic.gameData.state.SharkData.SharkLevel;

        newOwner.movControls.currSpeed = speed;
        newOwner.movControls.baseSpeed = speed;
 
        GameLogic.gameData.state.SharkData.CurrentHealth = GameLogic.gameData.growingData.SharkGrowth[GameLogic.gameData.state.SharkData.SharkLevel].Health;
    
        // Only the machine controlling the new shark pulls its follow camera back 20 units on z.
        if(newOwner.entity.hasControl) 
            GameLogic.sceneRefs.FollowCam.AddToOffset(0, 0,-20f);

    }

    public override void OnEvent(CreatePickUpEvent evnt)
    {
        // Spawn events that arrive before InitializeMatch assigns the container are dropped.
        if(container == null) return;

        GameObject pickUp = Instantiate(container.PickUps[evnt.PickUpId], evnt.Position, evnt.Rotation);
        
        PickUpID pickUpId = pickUp.GetComponent<PickUpID>();

        // Some pickup prefabs carry PickUpID on a parent instead of the root object.
        if (pickUpId == null)
        {
            pickUpId = pickUp.GetComponentInParent<PickUpID>();
        }

        pickUpId.Id = evnt.InstanceId;
        spawnedAmount++;
        spawnedPickups.Add(pickUp);
    }

    #endregion

    IEnumerator SpawnPickUp()
    {
        // Only the server generates spawns; clients get them through CreatePickUpEvent.
        if(!BoltNetwork.isServer) yield break;

        // Waits for the match timer to start, then sends one pickup per pickUpSpawnRate seconds
        // while the timer stays above zero.
        yield return new WaitUntil(() => GameLogic.gameData.state.GameTime > 0);

        while(GameLogic.gameData != null && GameLogic.gameData.state.GameTime > 0)
        {
            CreatePickUpEvent spawnEvent = CreatePickUpEvent.Create(ReliabilityModes.ReliableOrdered);
            
            spawnEvent.PickUpId = container.SelectPickUp(GameLogic.gameData.originalTime, GameLogic.gameData.state.GameTime);

            Vector3 pos = SelectRandomPosition(container.PickUps[spawnEvent.PickUpId].GetComponent<PickUpID>().locationWeights);

            // The integer range gives -360 to 359 degrees of yaw.
            Quaternion rot = Quaternion.Euler(0, UnityEngine.Random.Range(-360, 360), 0);

            spawnEvent.InstanceId = $"Swimmer_{pickupInstanceNumber++}";

            spawnEvent.Position = pos;
            spawnEvent.Rotation = rot;
            spawnEvent.Send();

            yield return new WaitForSeconds(config.gameData.Match.pickUpSpawnRate);
        }
    }

    /// <summary>
    /// Weighted band choice. Example: weights 2, 3, 5 give a total of 10. A draw of 1–2 picks
    /// inner, 3–5 picks middle, and 6–10 picks outer. A random unit direction is then scaled by a
    /// distance inside that band's limits.
    /// </summary>
    Vector3 SelectRandomPosition(LocationWeight weights)
    {
        int[] weightArray = new int[]
        {
            weights.inner,
            weights.middle,
            weights.outer
        };

        int totalCount = weightArray.ToList().Aggregate((x, y) => x + y);

        int selectedInt = UnityEngine.Random.Range(1, totalCount + 1);

        Vector2 distanceRange = Vector2.zero;

        if(selectedInt <= weights.inner)
            distanceRange = spawnInfo.innerLimits;
        else
        {
            selectedInt -= weights.inner;
            if(selectedInt <= weights.middle)
                distanceRange = spawnInfo.middleLimits;
            else
                distanceRange = spawnInfo.outerLimits;
        }

        Vector2 positionOnCircle = UnityEngine.Random.insideUnitCircle.normalized;
        // A band left at (0,0) is replaced by the direction's y component for both ends, so the
        // distance equals that component.
        if(distanceRange == Vector2.zero) distanceRange = new Vector2(positionOnCircle.y, positionOnCircle.y);
        return new Vector3(positionOnCircle.x, 0, positionOnCircle.y) * UnityEngine.Random.Range(distanceRange.x, distanceRange.y);
    }

    /// <summary>
    /// The disconnected player's character loses its controller and continues as a bot.
    /// </summary>
    public void PlayerDisconnected(BoltConnection connection)
    {
        var token = connection.ConnectToken as SkinToken;
        var player = PlayerObjectRegistry.GetPlayer(connection);
        player.character.RevokeControl();
        var charBehavior = player.character.GetComponent<PlayerBehavior>();
        charBehavior.StartBot();
    }

    /// <summary>
    /// Runs on whichever machine gains control: the camera follows the entity, joystick input is
    /// routed to its PlayerBehavior, and it becomes gameData.myPlayer.
    /// </summary>
    public override void ControlOfEntityGained(BoltEntity entity)
    {
        GameLogic.sceneRefs.FollowCam.TargettoFollow(entity.gameObject.transform);
        
        joystick = GameLogic.sceneRefs.JoyStick;

        PlayerBehavior player;
        GameLogic.currentPlayers.TryGetValue(entity.gameObject, out player);
        if(player != null)
            joystick.JoyStickMoved += player.OnJoystickMoved;

        GameLogic.gameData.myPlayer = entity;
    }
}

/// <summary>
/// Distance bands from the origin used by SelectRandomPosition: inner 0–200, middle 200–400, outer
/// 400–600.
/// </summary>
[Serializable]
public class SpawnZoneInfo
{
    public Vector2 innerLimits = new Vector2(0, 200f);
    public Vector2 middleLimits = new Vector2(200f, 400f);
    public Vector2 outerLimits = new Vector2(400, 600);
    public float spawnLocDiameter = 600f;
}
