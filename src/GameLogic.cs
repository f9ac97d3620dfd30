/*
 * Static handlers that apply networked match events to players, found through the shared
 * currentPlayers map. SwitchToJaws and GrowShark turn a player into the shark and resize it, and
 * switch music and mood depending on whether the local player is the one affected. SpawnPickup
 * turns a position string into three pickups. DisablePlayer hides a destroyed player, leaves a
 * wreck for five seconds and starts coroutines on the caller's MonoBehaviour that restore the
 * player after the respawn timer, with SetBoatEvolution picking the boat for its level. gameData
 * and sceneRefs must be assigned before any handler runs.
 */
using Bolt;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public static class GameLogic
{
    public static GameDataEventListener gameData;

    public static Dictionary<string, PickUpID> pickUpsInScene = new Dictionary<string, PickUpID>();

    /// <summary>
    /// Each handler finds its PlayerBehavior here by GameObject. TryGetValue yields null for an
    /// unregistered object, which SwitchToJaws and SpawnPickup check for.
    /// </summary>
    public static Dictionary<GameObject, PlayerBehavior> currentPlayers = new Dictionary<GameObject, PlayerBehavior>();

    public static List<GameObject> infoDisplays = new List<GameObject>();
    public static SceneReferences sceneRefs;
    public static bool showInterstitialAd = false;

    /// <summary>
    /// Returns null and changes nothing when the entity is not registered; otherwise it returns the
    /// updated behavior.
    /// </summary>
    public static PlayerBehavior SwitchToJaws(ServerSharkSelection evnt, MonoBehaviour mono)
    {
        currentPlayers.TryGetValue(evnt.EntityToTransform.gameObject, out var behavior);

        if (behavior == null)
        {
            return null;
        }

        GameObject.Instantiate(behavior.transformvfx, behavior.transform.position, behavior.transform.rotation);

        // The local player became the shark: shark music replaces the human and proximity tracks,
        // and CurrentJaws is cleared because this player is now the one being tracked.
        if (evnt.EntityToTransform == gameData.myPlayer)
        {
            sceneRefs.MusicJaws.Play();
            sceneRefs.MusicHumans.Stop();
            sceneRefs.MusicJawsProx.Stop();
            sceneRefs.MusicJawsProx.volume = 0;
            behavior.CurrentJaws = null;
            // Players with sharkOnly keep their current mood light in both branches.
            if (!behavior.sharkOnly) sceneRefs.MoodLight.ChangeToJawsMood();
        }
        else
        {
            // Someone else became the shark: the local player's CurrentJaws points at it, and
            // human plus proximity music start only if the human track is not already playing.
            currentPlayers.TryGetValue(gameData.myPlayer.gameObject, out var myPlayer);
            if (myPlayer != null)
            {
                myPlayer.CurrentJaws = evnt.EntityToTransform.transform;
            }

            sceneRefs.BecomeJaws.Play();
            if (!sceneRefs.MusicHumans.isPlaying)
            {
                sceneRefs.MusicJawsProx.Play();
                sceneRefs.MusicHumans.Play();
            }

            sceneRefs.MusicJaws.Stop();
            if (!behavior.sharkOnly) sceneRefs.MoodLight.ChangeToBoatMood();
        }

        behavior.ships.SetActive(false);
        behavior.fisherman.SetActive(false);
        behavior.shark.SetActive(true);
        Debug.Log("SET TO SHARK====================================");

        float newScale = evnt.Size;
        behavior.shark.transform.localScale = new Vector3(newScale, newScale, newScale);
        // The radar's enemyShark is cleared because this player is now the shark itself.
        behavior.radar.enemyShark = null;
        behavior.healthBar.gameObject.SetActive(true);
        return behavior;
    }

    public static IEnumerator TurnOnTrail(PlayerBehavior player, float size)
    {
        yield return new WaitForSeconds(1f);
        player.sharkFoamTrail.enabled = true;
        // Width is size × 1.666, rounded. For example, size 3 gives 4.998, which rounds to 5;
        // GrowShark uses the same formula.
        player.sharkFoamTrail.widthMultiplier = Mathf.Round(size * 1.666f);
    }

    /// <summary>
    /// Creates the shark and boat models as children of the player and copies the references
    /// exposed by their SharkSkinReferences and BoatSkinReferences into the behavior. Both prefabs
    /// must carry those components, or the reads below fail.
    /// </summary>
    public static void InitializePlayerBehavior(GameObject skinPrefab, SkinsConfig.BoatSkin boatSkin,
        PlayerBehavior behavior)
    {
        GameObject sharkSkin = GameObject.Instantiate(skinPrefab);
        sharkSkin.transform.parent = behavior.gameObject.transform;
        // The shark sits 4 units forward in local space and keeps its current local height.
        sharkSkin.transform.localPosition =
            new Vector3(0, sharkSkin.transform.localPosition.y, 4);

        SharkSkinReferences sharkSkinReferences = sharkSkin.GetComponent<SharkSkinReferences>();

        GameObject boatSkinPrefab = GameObject.Instantiate(boatSkin.boatsPrefab);
        boatSkinPrefab.transform.parent = behavior.gameObject.transform;
        boatSkinPrefab.transform.localPosition = Vector3.zero;
        BoatSkinReferences boatSkinReferences = boatSkinPrefab.GetComponent<BoatSkinReferences>();

        //init behavior
        behavior.shark = sharkSkin;
        behavior.sharkBody = sharkSkinReferences.sharkBody;
        behavior.sharkMouth = sharkSkinReferences.sharkMouth;
        behavior.sharkArrowBase = sharkSkinReferences.sharkArrowBase;
        behavior.sharkFoamTrail = sharkSkinReferences.foamTrail;
        behavior.sharkAnims = sharkSkinReferences.animator;
        // This must follow the sharkAnims assignment, since it hands that animator to the state.
        behavior.state.SetAnimator(behavior.sharkAnims);
        behavior.biteVFX = sharkSkinReferences.sharkBiteVFX;

        behavior.ships = boatSkinPrefab;
        behavior.boatBody = boatSkinReferences.boatBody;
        behavior.baseBoat = boatSkinReferences.baseBoat;
        behavior.secondBoat = boatSkinReferences.secondBoat;
        behavior.thirdBoat = boatSkinReferences.thirdBoat;
        behavior.boatFoamTrail = boatSkinReferences.boatTrail;
        behavior.shipWreck = boatSkin.shipWreck;

        // Mouth and boat body both send trigger entries to PickedUp; the shark body sends them to
        // OnSharkBodyEnter.
        behavior.sharkMouth.OnTrigEnter += behavior.PickedUp;
        behavior.boatBody.OnTrigEnter += behavior.PickedUp;
        behavior.sharkBody.OnTrigEnter += behavior.OnSharkBodyEnter;
    }


    /// <summary>
    /// Empty names fall back to Jaws and RedFishingBoat. Enum.Parse throws ArgumentException for a
    /// name outside the enum, and the dictionary indexers throw KeyNotFoundException when the
    /// config lacks that type.
    /// </summary>
    public static (GameObject, SkinsConfig.BoatSkin) GetSharkAndBoatSkin(SkinToken skinToken, SkinsConfig skinsConfig)
    {
        if (string.IsNullOrEmpty(skinToken.sharkSkin))
        {
            skinToken.sharkSkin = "Jaws";
        }

        if (string.IsNullOrEmpty(skinToken.boatSkin))
        {
            skinToken.boatSkin = "RedFishingBoat";
        }

        var actualSharkType = (SharkSkinType)Enum.Parse(typeof(SharkSkinType), skinToken.sharkSkin);
        // This lookup also runs for DeviceJaws, so sharkSkins needs a DeviceJaws entry even though
        // its prefab is replaced below.
        var actualSkin = skinsConfig.sharkSkins[actualSharkType];
        var actualBoatType = (BoatSkinType)Enum.Parse(typeof(BoatSkinType), skinToken.boatSkin);
        var actualBoatSkin = skinsConfig.boatSkins[actualBoatType];

        GameObject sharkSkin;

        // DeviceJaws resolves to macPrefab on iPhone players and to androidPrefab on every other
        // platform.
        if (actualSharkType == SharkSkinType.DeviceJaws)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                sharkSkin = skinsConfig.macPrefab;
            }
            else
            {
                sharkSkin = skinsConfig.androidPrefab;
            }
        }
        else
        {
            sharkSkin = actualSkin.sharkPrefab;
        }

        return (sharkSkin, actualBoatSkin);
    }

    /// <summary>
    /// Locations arrive as text of parenthesised vectors separated by commas; brackets are stripped
    /// and the string split into floats, read with the invariant culture's decimal point as
    /// Vector3.ToString writes them. Exactly three positions are read, so fewer than nine numbers
    /// throws.
    /// </summary>
    public static void SpawnPickup(SpawnPickupOnCollision evnt)
    {
        var locationsString = evnt.Locations.Replace("(", string.Empty).Replace(")", string.Empty);
        var locationsArray = locationsString.Split(',');
        var ids = evnt.InstanceId.Split(',');
        // If the destroyed player is not registered, nothing spawns.
        currentPlayers.TryGetValue(evnt.DestroyedPlayer.gameObject, out var player);
        if (player != null)
        {
            List<float> transformPositions = new List<float>();
            List<Vector3> transforms = new List<Vector3>();
            foreach (var value in locationsArray)
            {
                // Skips empty pieces, such as one after a trailing comma. The leading spaces left
                // by ", " separators are accepted by float.Parse's default number style.
                if (!value.Any()) continue;
                transformPositions.Add(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture));
            }

            // For example, "(1, 2, 3),(4, 5, 6),(7, 8, 9)" parses to 1 through 9, which become
            // three vectors in order; any numbers after the ninth are ignored.
            transforms.Add(new Vector3(transformPositions[0], transformPositions[1], transformPositions[2]));
            transforms.Add(new Vector3(transformPositions[3], transformPositions[4], transformPositions[5]));
            transforms.Add(new Vector3(transformPositions[6], transformPositions[7], transformPositions[8]));
            player.pickupDropper.SpawnPickups(transforms, ids);
        }
    }

    public static void GrowShark(ServerGrowSharkEvent evnt, MonoBehaviour mono)
    {
        if (evnt.EntityToGrow == null)
        {
            return;
        }

        currentPlayers.TryGetValue(evnt.EntityToGrow.gameObject, out var shark);
        // Size is applied as a uniform scale to the shark model only, not to the player root.
        shark.shark.transform.localScale = new Vector3(evnt.Size, evnt.Size, evnt.Size);
        GameObject.Instantiate(shark.transformvfx, shark.transform.position, shark.transform.rotation);
        // Only the peer controlling this shark moves its follow camera, once per growth event.
        if (shark.entity.hasControl)
        {
            sceneRefs.FollowCam.AddToOffset(0, 0, -20);
        }

        // For example, size 10 gives a trail width of round(16.66) = 17, a trail time of 0.35 s
        // and a bite VFX scale of 0.5.
        shark.sharkFoamTrail.widthMultiplier = Mathf.Round(evnt.Size * 1.666f);
        shark.sharkFoamTrail.time = evnt.Size * 0.035f;
        shark.biteVFX.transform.localScale = new Vector3(evnt.Size * 0.05f, evnt.Size * 0.05f, evnt.Size * 0.05f);
    }

    public static IEnumerator LerpCameraBack()
    {
        float elapsedTime = 0f;
        while (Camera.main.fieldOfView < 80f)
        {
            // t is elapsed seconds over one second, and Lerp clamps t at 1. The first frame (t =
            // 0) changes nothing, and the field of view reaches exactly 80 after about a second,
            // which ends the loop.
            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 80f, elapsedTime / 1f);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    public static PlayerBehavior DisablePlayer(ServerDisablePlayer evnt, bool isServer, MatchConfig matchConfig,
        MonoBehaviour mono)
    {
        // hasControl marks the peer that owns this entity; vibration, camera and canvas feedback
        // happen only there.
        if (evnt.EntityToDisable.hasControl) Vibrations.FailureVibration();
        currentPlayers.TryGetValue(evnt.EntityToDisable.gameObject, out var player);
        player.sharkFoamTrail.Clear();
        player.sharkFoamTrail.enabled = false;
        player.sharkMouth.gameObject.SetActive(false);
        // The shark model is hidden a second later so its disappearance can still play, unless the
        // player has become the shark by then; the mouth is turned back on at the same time.
        mono.StartCoroutine(DisableDelayed(player));
        player.ships.SetActive(false);
        player.fisherman.SetActive(false);
        if (!player.entity.hasControl) player.infoDisplay.SetActive(false);
        if (player.entity.hasControl)
        {
            if (Match.usePlayerSkills)
                player.actionSlider.HideSlider();
            // The field of view drops to 65 while disabled; EnableEntity eases it back to 80
            // through LerpCameraBack.
            Camera.main.fieldOfView = 65f;
            player.playerCanvas.Blood.GetComponent<CanvasGroup>().alpha = 0;
            // While waiting, ordinary players see the paddle boat and sharkOnly players see the
            // shark shadow.
            player.paddleBoat.SetActive(!player.sharkOnly);
            player.sharkShadow.SetActive(player.sharkOnly);
            player.arrowBase.transform.localScale = player.paddleBoat.transform.localScale;
            player.arrow.transform.localPosition = player.arrowBoatPos;
            if (player.entity.hasControl && !evnt.FinalSeconds)
            {
                // Eaten selects the troll variant; during the final seconds this animation is
                // skipped and LastSeconds plays below instead.
                UiEvents selectedEvent = evnt.Eaten ? UiEvents.DisabledTroll : UiEvents.Disabled;
                player.playerCanvas.StartAnimation(selectedEvent, matchConfig.respawnTimer);
            }
        }

        // A level at or below firstBoatEvolution gives 0, up to secondBoatEvolution gives 1, and
        // above that gives 2. With thresholds 3 and 6, level 5 gives 1 and level 7 gives 2, the
        // same split SetBoatEvolution uses.
        int boatLvl = 0;

        bool isEvolved = player.state.PlayerInfo.BoatLevel > matchConfig.firstBoatEvolution;
        if (isEvolved && player.state.PlayerInfo.BoatLevel <= matchConfig.secondBoatEvolution)
        {
            boatLvl = 1;
        }
        else if (isEvolved && player.state.PlayerInfo.BoatLevel > matchConfig.secondBoatEvolution)
        {
            boatLvl = 2;
        }

        // The wreck is scaled uniformly by the ships' x scale so it matches the boat's size.
        mono.StartCoroutine(SpawnShipWreck(player.shipWreck, player.transform.position, player.transform.rotation, boatLvl,
            player.ships.transform.localScale.x));
        player.healthBar.gameObject.SetActive(false);
        if (player.entity.hasControl && !evnt.FinalSeconds)
        {
            player.playerCanvas.StartAnimation(UiEvents.RespawnIn, 3);
        }
        else if (player.entity.hasControl && evnt.FinalSeconds)
        {
            player.playerCanvas.StartAnimation(UiEvents.LastSeconds, 3);
        }


        // This runs on the caller's MonoBehaviour, so the respawn only completes while that
        // component keeps running coroutines.
        mono.StartCoroutine(EnableEntity(player.entity, isServer, matchConfig));
        return player;
    }

    /// <summary>
    /// Counts down respawnTimer in whole seconds, stopping early if the player became the shark
    /// meanwhile, then restores the boat; a player that became the shark keeps the shark's model
    /// and speed.
    /// </summary>
    private static IEnumerator EnableEntity(BoltEntity ent, bool isServer, MatchConfig matchConfig)
    {
        currentPlayers.TryGetValue(ent.gameObject, out var player);
        float deathTime = matchConfig.respawnTimer;
        while (deathTime > 0 && !player.state.PlayerInfo.IsShark)
        {
            // Only the controlled entity shows the countdown. For example, respawnTimer 3 shows 3,
            // 2, 1 over three seconds.
            if (player.entity.isControlled)
            {
                player.playerCanvas.RespawnTimer.text = deathTime.ToString();
            }

            yield return new WaitForSeconds(1);
            deathTime--;
        }

        player.infoDisplay.SetActive(true);

        if (player.entity.hasControl)
        {
            if (Match.usePlayerSkills)
                player.actionSlider.ShowSlider();
            player.paddleBoat.SetActive(false);
            player.sharkShadow.SetActive(false);
            player.arrowBase.transform.localScale = player.ships.transform.localScale;
            player.arrow.transform.localPosition = player.arrowBoatPos;
            player.radar.CheckEntitiesInBounds();
            player.StartCoroutine(LerpCameraBack());
        }

        // Ships stay hidden for sharkOnly or shark players; the fisherman stays hidden only for
        // the shark.
        player.ships.SetActive(!player.sharkOnly && !player.state.PlayerInfo.IsShark);
        player.fisherman.SetActive(!player.state.PlayerInfo.IsShark);

        if (!player.state.PlayerInfo.IsShark)
            player.currentBoat = SetBoatEvolution(player, matchConfig);


        // Only the server restores speed, the radar and IsDisabled; clients just re-enable the
        // radar's collider.
        if (isServer)
        {
            // For example, baseSpeed 10, speedIncreasePerLevel 0.5 and BoatLevel 4 give 12.
            float finalSpeed = matchConfig.boat.baseSpeed +
                               matchConfig.boat.speedIncreasePerLevel * player.state.PlayerInfo.BoatLevel;

            if (!player.state.PlayerInfo.IsShark)
                player.movControls.currSpeed = finalSpeed;
            // baseSpeed copies currSpeed after the update, so a shark keeps whatever speed it
            // already had.
            player.movControls.baseSpeed = player.movControls.currSpeed;
            player.radar.enabled = true;
            player.state.PlayerInfo.IsDisabled = false;
        }
        else
        {
            player.radar.GetComponent<Collider>().enabled = true;
        }

        // sharkOnly players are flagged as the shark again on every respawn.
        if (player.sharkOnly)
        {
            player.state.PlayerInfo.IsShark = true;
        }
    }

    private static IEnumerator DisableDelayed(PlayerBehavior obj)
    {
        yield return new WaitForSeconds(1f);
        if (!obj.state.PlayerInfo.IsShark)
            obj.shark.SetActive(false);
        obj.sharkMouth.gameObject.SetActive(true);
    }

    private static IEnumerator SpawnShipWreck(GameObject shipWreck, Vector3 location, Quaternion rotation, int boat,
        float size)
    {
        var go = GameObject.Instantiate(shipWreck, location, rotation);
        var wreck = go.GetComponent<ShipWreck>();
        go.transform.localScale = new Vector3(size, size, size);
        // Exactly one of the three wreck variants is shown for boat index 0, 1 or 2.
        wreck.baseBoat.SetActive(boat == 0);
        wreck.secondBoat.SetActive(boat == 1);
        wreck.thirdBoat.SetActive(boat == 2);
        yield return new WaitForSeconds(5f);
        GameObject.Destroy(go);
    }

    /// <summary>
    /// Activates the boat model for the player's level and returns it; ?. skips any boat or
    /// fisherman that is missing. With thresholds 3 and 6, level 4 activates secondBoat and sets
    /// radar.evo to 2. The fisherman is shown only at base level.
    /// </summary>
    public static GameObject SetBoatEvolution(PlayerBehavior player, MatchConfig matchConfig)
    {
        bool BaseLevel = player.state.PlayerInfo.BoatLevel <= matchConfig.firstBoatEvolution;
        bool SecondLevel = player.state.PlayerInfo.BoatLevel <= matchConfig.secondBoatEvolution;

        player.baseBoat?.SetActive(BaseLevel);
        player.secondBoat?.SetActive(!BaseLevel && SecondLevel);
        player.thirdBoat?.SetActive(!BaseLevel && !SecondLevel);
        player.fisherman?.SetActive(BaseLevel);

        var finalBoat = player.baseBoat;
        if (!BaseLevel && SecondLevel)
        {
            player.radar.evo = 2;
            finalBoat = player.secondBoat;
        }
        else if (!BaseLevel && !SecondLevel)
        {
            player.radar.evo = 3;
            finalBoat = player.thirdBoat;
        }

        return finalBoat;
    }

    public static void WinHandler(bool isWinner, bool isShark, int playerScore, GameMode gameMode)
    {
        if (isWinner && !isShark)
        {
            sceneRefs.MatchCanvas?.StartAnimation(UiEvents.WinBoat, 0);
        }
        else if (isWinner && isShark)
        {
            sceneRefs.MatchCanvas?.StartAnimation(UiEvents.WinShark, 0);
            // Only a shark winner counts a first-place win and registers the FinishFirst
            // achievement.
            Service.Progress.FirstPlaceWins.Value++;
            Service.AchievementTracker.RegisterAchievement(AchievementId.FinishFirst);
        }
        else
        {
            sceneRefs.MatchCanvas?.StartAnimation(UiEvents.TimesUp, 0);
        }

        // The rewarded-ad toast is queued after every outcome; when MatchCanvas is null, ?. skips
        // all of these UI calls.
        sceneRefs.MatchCanvas?.StartAnimation(UiEvents.RewardedAdToast, 0);

        // Any winner, boat or shark, increments the rating counter.
        if (isWinner) PaperPlaneTools.RateBox.Instance.IncrementCustomCounter(1);

        Analytics.Match.End(SceneManager.GetActiveScene().name, gameMode.ToString(), isWinner ? "win" : "lose",
            isShark ? "shark" : "boat", playerScore.ToString());
        sceneRefs.MusicHumans.Stop();
        sceneRefs.MusicJawsProx.Stop();
        sceneRefs.MusicJaws.Stop();
    }

    /// <summary>
    /// An unconstrained generic compares by reference rather than through UnityEngine.Object's
    /// overloaded operator, so a destroyed but still referenced Unity object counts as valid, and
    /// value types always pass.
    /// </summary>
    public static bool IsValid<T>(T value)
    {
        return value != null;
    }
}

/// <summary>
/// A serializable set of movement tuning and runtime values with no behaviour of its own.
/// </summary>
[System.Serializable]
public class MovementControlSettings
{
    public Vector3 desiredVelocity;
    public float turnBlendPower;
    public float finalSpeed;
    public float animSpeed;
    public float SpeedAcc;
    public float tailSpeed;

    public Vector3 newMovDir;
    public Vector3 oldMovDir;
    public float _speedPerc;
    public float currSpeed;
    public float baseSpeed;
}
