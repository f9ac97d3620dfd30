using System.Collections;
using System.Linq;
using Bolt;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's entity: a boat that collects swimmers, grows and shoots at the shark its radar finds,
/// or the shark that eats boats. The owner (the server) decides pickups, hits, kills and growth and
/// reports them through ServerCallbacks; every peer shows them through the state and the events.
/// Players nobody controls are driven as bots once StartBot runs.
/// </summary>
public class PlayerBehavior : EntityEventListener<IPlayerState>
{
    // Filled from the chosen skins by GameLogic.InitializePlayerBehavior.
    [HideInInspector] public GameObject shark;
    [HideInInspector] public GameObject ships;
    [HideInInspector] public GameObject baseBoat;
    [HideInInspector] public GameObject secondBoat;
    [HideInInspector] public GameObject thirdBoat;
    [HideInInspector] public GameObject currentBoat;
    [HideInInspector] public GameObject shipWreck;
    [HideInInspector] public GameObject sharkArrowBase;
    [HideInInspector] public ObservableCollider sharkBody;
    [HideInInspector] public ObservableCollider sharkMouth;
    [HideInInspector] public ObservableCollider boatBody;
    [HideInInspector] public TrailRenderer sharkFoamTrail;
    [HideInInspector] public TrailRenderer boatFoamTrail;
    [HideInInspector] public Animator sharkAnims;
    [HideInInspector] public ParticleSystem biteVFX;

    // Parts of the player prefab.
    public GameObject fisherman;
    public GameObject paddleBoat;
    public GameObject sharkShadow;
    public GameObject infoDisplay;
    public GameObject crown;
    public GameObject arrowBase;
    public GameObject arrow;
    public Vector3 arrowBoatPos;
    public GameObject transformvfx;
    public Slider healthBar;
    public AudioSource crownSFX;
    public CharacterController characterController;
    public Radar radar;
    public ArcSpawner pickupDropper;
    public ActionSliderPanel actionSlider;
    public GrowingThresholds growingData;
    public PlayerColorsConfig colors;
    public MovementControlSettings movControls;

    [SerializeField] private Projectile projectile;
    [SerializeField] private float fireInterval = 1f;
    [SerializeField] private float turnSpeed = 4f;
    [SerializeField] private float jawsProximity = 150f;
    [SerializeField] private float dropRadius = 15f;
    [SerializeField] private float botRoamRadius = 500f;

    // Set for the match.
    [HideInInspector] public MatchUI playerCanvas;
    [HideInInspector] public Match match;
    [HideInInspector] public Vector3 startPos;
    [HideInInspector] public bool isBot;
    [HideInInspector] public bool sharkOnly;
    [HideInInspector] public Transform CurrentJaws;

    private ServerCallbacks callbacks;
    private TextMeshProUGUI infoText;
    private Vector3 infoOffset;
    private int shownScore;
    private float nextShot;

    private MatchConfig Config { get { return match.gameConfig.gameData.Match; } }

    /// <summary>
    /// Whether this peer decides what the player meets: it owns it, and it is in a running match.
    /// </summary>
    private bool InPlay
    {
        get { return entity.isOwner && state.CanMove && !GameLogic.gameData.IsGameOver && !state.PlayerInfo.IsDisabled; }
    }

    private ServerCallbacks Callbacks
    {
        get { return callbacks != null ? callbacks : callbacks = FindObjectOfType<ServerCallbacks>(); }
    }

    public override void Attached()
    {
        GameLogic.currentPlayers[gameObject] = this;
        state.SetTransforms(state.Transform, transform);
        playerCanvas = GameLogic.sceneRefs.MatchCanvas;
        match = FindObjectOfType<Match>();

        // The name tag stays upright above the player, out of its hierarchy.
        infoText = infoDisplay.GetComponentInChildren<TextMeshProUGUI>(true);
        infoOffset = infoDisplay.transform.position - transform.position;
        infoDisplay.transform.parent = null;
        GameLogic.infoDisplays.Add(infoDisplay);

        if (entity.isOwner)
            movControls.currSpeed = movControls.baseSpeed = Config.boat.baseSpeed;

        state.AddCallback("PlayerInfo", ShowInfo);
        state.AddCallback("PlayerInfo.PlayerScore", ScoreChanged);
        state.AddCallback("PlayerInfo.BoatLevel", BoatLevelChanged);
        state.AddCallback("PlayerInfo.IsShark", SharkChanged);
        state.AddCallback("PlayerInfo.IsDisabled", DisabledChanged);
        state.AddCallback("CanMove", CanMoveChanged);
    }

    private void Update()
    {
        if (state == null) return;

        if (entity.isOwner && state.CanMove && characterController.enabled)
        {
            Move();
            if (!state.PlayerInfo.IsShark && !state.PlayerInfo.IsDisabled && radar.enemyShark != null && Time.time >= nextShot)
                Fire(radar.enemyShark);
        }

        // The shark's theme swells as it nears the local boat.
        if (entity.hasControl && CurrentJaws != null)
            GameLogic.sceneRefs.MusicJawsProx.volume = Mathf.Clamp01(1f - Vector3.Distance(CurrentJaws.position, transform.position) / jawsProximity);
    }

    private void LateUpdate()
    {
        if (infoDisplay != null)
            infoDisplay.transform.position = transform.position + infoOffset;
    }

    /// <summary>
    /// Joystick input: the direction to head for and how far the stick is pushed (0 to 1). The
    /// stick's release sends nothing, so the player keeps its course.
    /// </summary>
    public void OnJoystickMoved(Vector2 direction, float percent)
    {
        movControls.newMovDir = new Vector3(direction.x, 0, direction.y);
        movControls._speedPerc = percent;
    }

    private void Move()
    {
        movControls.oldMovDir = transform.forward;
        if (movControls.newMovDir != Vector3.zero)
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(movControls.newMovDir), turnSpeed * Time.deltaTime);

        movControls.desiredVelocity = transform.forward * movControls.currSpeed * movControls._speedPerc;
        characterController.Move(movControls.desiredVelocity * Time.deltaTime);
    }

    private void Fire(Transform target)
    {
        nextShot = Time.time + fireInterval;
        var aim = target.position - transform.position;
        aim.y = 0;
        var shot = Instantiate(projectile, transform.position, Quaternion.LookRotation(aim));
        shot.owner = entity;
    }

    public void StartBot()
    {
        isBot = true;
        StartCoroutine(DriveBot());
    }

    /// <summary>
    /// Twice a second: towards a swimmer as a boat or a boat as the shark when the radar gives one,
    /// else roaming, turned back towards the arena when too far out.
    /// </summary>
    private IEnumerator DriveBot()
    {
        movControls._speedPerc = 1f;
        while (isBot)
        {
            Vector3 target;
            var center = GameLogic.sceneRefs.GameStartCenter.transform.position;
            if (!radar.TryGetBotTarget(state.PlayerInfo.IsShark, out target))
            {
                target = (transform.position - center).magnitude > botRoamRadius
                    ? center
                    : transform.position + Quaternion.Euler(0, Random.Range(-45f, 45f), 0) * transform.forward * 50f;
            }

            var heading = target - transform.position;
            heading.y = 0;
            movControls.newMovDir = heading.normalized;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// The boat body meets swimmers and the bonus boat; the shark's mouth meets boats.
    /// </summary>
    public void PickedUp(Collider other)
    {
        if (!InPlay) return;

        if (state.PlayerInfo.IsShark)
        {
            var boat = BoatOf(other);
            if (boat != null) Eat(boat);
            return;
        }

        var pickUp = other.GetComponentInParent<PickUpID>();
        if (pickUp != null && pickUp.Id != null && GameLogic.pickUpsInScene.ContainsKey(pickUp.Id))
        {
            // Off at once, so it counts once before the event removes it.
            other.enabled = false;
            AddScore(pickUp.score);
            Callbacks.HandlePickup(pickUp.Id);
            return;
        }

        var bonus = other.GetComponent<BonusBoatBehavior>();
        if (bonus != null)
        {
            other.enabled = false;
            AddScore(bonus.Score);
            Destroy(bonus.gameObject);
        }
    }

    /// <summary>
    /// The shark's body takes the boats' shots and eats the boats it runs into.
    /// </summary>
    public void OnSharkBodyEnter(Collider other)
    {
        if (!InPlay || !state.PlayerInfo.IsShark) return;

        var shot = other.GetComponent<Projectile>();
        if (shot != null)
        {
            Destroy(shot.gameObject);
            var shooter = shot.owner != null ? shot.owner.GetComponent<PlayerBehavior>() : null;
            if (shooter != null && !shooter.state.PlayerInfo.IsShark && !shooter.state.PlayerInfo.IsDisabled)
                TakeHit(shooter, shot.damage);
            return;
        }

        var boat = BoatOf(other);
        if (boat != null) Eat(boat);
    }

    /// <summary>
    /// The shot that empties the shark's health makes the shooter the shark; the old shark is
    /// knocked out and comes back as a boat. A shark-only player stays the match's one shark: it
    /// sits out the respawn time and comes back as the shark (GameLogic.EnableEntity).
    /// </summary>
    private void TakeHit(PlayerBehavior shooter, int damage)
    {
        var sharkData = GameLogic.gameData.state.SharkData;
        sharkData.CurrentHealth -= damage;
        if (sharkData.CurrentHealth > 0) return;

        state.PlayerInfo.IsDisabled = true;
        Callbacks.HandleDisablePlayer(entity, false);

        int points = growingData.BaseBoatScore;
        shooter.AddScore(points);
        if (shooter.entity.hasControl)
            playerCanvas.StarKillShot(1.5f, points);
        if (sharkOnly) state.PlayerInfo.IsShark = false;
        else shooter.BecomeShark();
    }

    private void Eat(PlayerBehavior boat)
    {
        boat.state.PlayerInfo.IsDisabled = true;
        Callbacks.HandleDisablePlayer(boat.entity, true);
        Callbacks.HandleCollisionSpawner(boat.entity, DropLocations(boat.transform.position));

        int points = growingData.BaseSharkScore;
        AddScore(points);

        var sharkData = GameLogic.gameData.state.SharkData;
        sharkData.SharkScore += points;
        int level = growingData.SharkGrowth.FindLastIndex(g => sharkData.SharkScore >= g.Score);
        if (level > sharkData.SharkLevel)
        {
            sharkData.SharkLevel = level;
            sharkData.CurrentHealth = growingData.SharkGrowth[level].Health;
            movControls.currSpeed = movControls.baseSpeed = Config.shark.baseSpeed + Config.shark.speedIncreasePerLevel * level;
            Callbacks.HandleSharkGrowth(entity, growingData.SharkGrowth[level].Size);
        }
    }

    /// <summary>
    /// Another player's boat body that is still in play.
    /// </summary>
    private PlayerBehavior BoatOf(Collider other)
    {
        var boat = other.GetComponentInParent<PlayerBehavior>();
        bool inPlay = boat != null && boat != this && boat.boatBody != null && boat.boatBody.ObsCollider == other
            && !boat.state.PlayerInfo.IsShark && !boat.state.PlayerInfo.IsDisabled;
        return inPlay ? boat : null;
    }

    /// <summary>
    /// Three points around a wreck where its swimmers land, as the text SpawnPickupOnCollision carries.
    /// </summary>
    private string DropLocations(Vector3 wreck)
    {
        return string.Join(",", Enumerable.Range(0, 3).Select(i =>
        {
            var offset = Random.insideUnitCircle * dropRadius;
            return new Vector3(wreck.x + offset.x, 0, wreck.z + offset.y).ToString();
        }));
    }

    /// <summary>
    /// Score goes to the player and its leaderboard slot; a boat grows a level for each score
    /// threshold it passes. In Classic the first boat to evolve becomes the shark.
    /// </summary>
    private void AddScore(int points)
    {
        var info = state.PlayerInfo;
        info.PlayerScore += points;
        var slot = GameLogic.gameData.state.PlayerScores.FirstOrDefault(p => p.PlayerName == info.PlayerName);
        if (slot != null) slot.PlayerScore = info.PlayerScore;

        if (info.IsShark) return;
        info.BoatLevel = Mathf.Max(info.BoatLevel, growingData.BoatGrowth.FindLastIndex(g => info.PlayerScore >= g.Score));

        if (match.mode == GameMode.Classic && info.BoatLevel > Config.firstBoatEvolution
            && GameLogic.gameData.state.SharkData.IsSharkAvailable)
            SetFirstShark();
    }

    /// <summary>
    /// The first shark of the match: the shark target's killer, the shark-only player, or Classic's
    /// first evolved boat. Only the owner decides.
    /// </summary>
    public void SetFirstShark()
    {
        if (!entity.isOwner) return;
        GameLogic.gameData.state.SharkData.IsSharkAvailable = false;
        BecomeShark();
    }

    private void BecomeShark()
    {
        state.PlayerInfo.IsShark = true;
        var sharkData = GameLogic.gameData.state.SharkData;
        sharkData.SharkLevel = 0;
        sharkData.SharkScore = 0;
        Callbacks.HandleSharkSelection(entity, growingData.SharkGrowth[0].Size);
    }

    /// <summary>
    /// Shown to the local boat when someone else becomes the shark.
    /// </summary>
    public void NewJawsAlert(string nick, Color color)
    {
        if (entity.hasControl)
            playerCanvas.BecomeJaws(nick, color);
    }

    public override void OnEvent(GameEndEvent evnt)
    {
        if (!entity.hasControl) return;

        var info = state.PlayerInfo;
        GameLogic.WinHandler(evnt.WinnerName == info.PlayerName, info.IsShark, info.PlayerScore, match.mode);
        playerCanvas.ShowContinueButton();
    }

    /// <summary>
    /// The placement's experience belongs to whoever plays this entity on this device.
    /// </summary>
    public override void OnEvent(GiveExperienceEvent evnt)
    {
        if (entity.hasControl)
            Service.Progress.UpdateExperienceWithScore(evnt.Experience);
    }

    private void ShowInfo()
    {
        if (infoText == null) return;
        var info = state.PlayerInfo;
        infoText.text = string.IsNullOrEmpty(info.PlayerNickname) ? info.PlayerName : info.PlayerNickname;
        infoText.color = info.PlayerColor;
    }

    private void ScoreChanged()
    {
        int gained = state.PlayerInfo.PlayerScore - shownScore;
        shownScore = state.PlayerInfo.PlayerScore;
        if (gained > 0 && entity.hasControl)
            playerCanvas.StartScoreUp(1f, gained);
    }

    /// <summary>
    /// Every peer shows the boat of the new level; the owner also gives it the level's speed.
    /// </summary>
    private void BoatLevelChanged()
    {
        int level = state.PlayerInfo.BoatLevel;
        float size = growingData.BoatGrowth[level].Size;
        ships.transform.localScale = new Vector3(size, size, size);
        currentBoat = GameLogic.SetBoatEvolution(this, Config);

        if (entity.isOwner && !state.PlayerInfo.IsDisabled)
            movControls.currSpeed = movControls.baseSpeed = Config.boat.baseSpeed + Config.boat.speedIncreasePerLevel * level;
    }

    /// <summary>
    /// The leaderboard slot carries the shark flag for the rows' Jaws marker.
    /// </summary>
    private void SharkChanged()
    {
        var slot = GameLogic.gameData.state.PlayerScores.FirstOrDefault(p => p.PlayerName == state.PlayerInfo.PlayerName);
        if (entity.isOwner && slot != null) slot.IsShark = state.PlayerInfo.IsShark;
    }

    /// <summary>
    /// A shark-only player back from a knockout is selected as the shark again.
    /// </summary>
    private void DisabledChanged()
    {
        if (entity.isOwner && sharkOnly && !state.PlayerInfo.IsDisabled)
            BecomeShark();
    }

    /// <summary>
    /// When the match starts: the shark-only player becomes the shark, and with player skills the
    /// local player's charge bar comes up under it.
    /// </summary>
    private void CanMoveChanged()
    {
        if (state.CanMove && sharkOnly && !state.PlayerInfo.IsShark)
            SetFirstShark();

        if (state.CanMove && entity.hasControl && Match.usePlayerSkills && !actionSlider.gameObject.activeSelf)
        {
            actionSlider.gameObject.SetActive(true);
            actionSlider.SetTarget(transform);
            actionSlider.ResetFill(state.PlayerInfo.IsShark, 0);
        }
    }
}
