// The prefabs the game instantiates: the network prefabs (registered with the networking library under their
// ids), the skins, the pickups, the level geometry (served to Resources.Load) and the end-of-match row. Only the
// parts and serialized fields the code looks up or binds; blank placeholders stand for art.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code every prefab the game instantiates and makes each one findable. Register runs
/// once a session: it builds the boat skins with their wrecks, the shark skins, the level geometry
/// and the four networked prefabs, then hands them to Assets, the resource registry or the
/// networking library. Small helpers build the children, trigger colliders and labels that the
/// components' fields point to. The player prefab relies on prefabs already stored in Assets and on
/// the pickups, which PickUps builds the first time they are needed.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Resource paths of the level geometry. Register serves each under this full path, and
	/// GameData gives its listener this same list, so the two stay in step.
	/// </summary>
	public static readonly List<string> Levels = new List<string> { "Levels/Archipelago", "Levels/Lagoon" };

	/// <summary>
	/// Rebuilt on every read from the PickUps data object. Each property name is a pickup; its
	/// prefab is built from the property's value and added to Assets only the first time, and later
	/// reads get the stored one. The list follows the data's order.
	/// </summary>
	public static List<GameObject> PickUps => Assets.Data("PickUps").EnumerateObject().Select(p => Assets.Has(p.Name) ? Assets.Prefab(p.Name) : Assets.Add(PickUp(p.Name, p.Value))).ToList();

	/// Builds the prefabs once a session and registers them where the engine and the networking library find them.
	public static void Register()
	{
		// Player is added late in a full run, so any later call in the same session finds it and
		// skips everything.
		if (Assets.Has("Player")) return;
		// Each boat skin type gets its skin and a wreck named with the Wreck suffix, e.g.
		// MotorBoat and MotorBoatWreck.
		foreach (var name in System.Enum.GetNames(typeof(BoatSkinType)))
		{
			Assets.Add(BoatSkin(name));
			Assets.Add(Wreck(name + "Wreck"));
		}
		// The shark skins are the enum's names plus two more that are not in it.
		foreach (var name in System.Enum.GetNames(typeof(SharkSkinType)).Concat(new[] { "DroidShark", "MacShark" })) Assets.Add(SharkSkin(name));
		// For Levels/Lagoon the prefab is named Lagoon but registered under the full path, which
		// is what a Resources.Load of that path asks for.
		foreach (var level in Levels) EngineDriver.RegisterResource(level, Assets.Add(EngineDriver.CreatePrefab(level.Split('/').Last())));
		// Only the player prefab also goes into Assets; the other three networked prefabs are
		// known only to the networking library.
		BoltNetwork.RegisterPrefab(BoltPrefabs.Player, Assets.Add(Player()));
		BoltNetwork.RegisterPrefab(BoltPrefabs.GameData, GameData());
		BoltNetwork.RegisterPrefab(BoltPrefabs.SharkTarget, SharkTarget());
		BoltNetwork.RegisterPrefab(BoltPrefabs.BonusBoat, BonusBoat());
	}

	/// <summary>
	/// Parents without keeping world position, so the child sits at its parent's origin. A part
	/// created inactive stays hidden until code enables it.
	/// </summary>
	static GameObject Part(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// The radius applies only to a SphereCollider and other collider types ignore it, which is why
	/// SharkTarget passes 0.
	/// </summary>
	static T Trigger<T>(GameObject go, float radius) where T : Collider
	{
		var c = go.AddComponent<T>();
		c.isTrigger = true;
		if (c is SphereCollider s) s.radius = radius;
		return c;
	}

	static ObservableCollider Body(GameObject parent, string name, float radius)
	{
		var part = Part(parent, name);
		Trigger<SphereCollider>(part, radius);
		return part.AddComponent<ObservableCollider>();
	}

	static TextMeshProUGUI Label(GameObject parent, string name)
	{
		var part = Part(parent, name);
		return part.AddComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Only the base boat starts active; the second and third boat parts start hidden.
	/// </summary>
	static GameObject BoatSkin(string name)
	{
		var skin = EngineDriver.CreatePrefab(name);
		var refs = skin.AddComponent<BoatSkinReferences>();
		refs.boatBody = Body(skin, "Body", 4f);
		refs.baseBoat = Part(skin, "BaseBoat");
		refs.secondBoat = Part(skin, "SecondBoat", false);
		refs.thirdBoat = Part(skin, "ThirdBoat", false);
		refs.boatTrail = Part(skin, "Trail").AddComponent<TrailRenderer>();
		return skin;
	}

	static GameObject Wreck(string name)
	{
		var wreck = EngineDriver.CreatePrefab(name);
		var refs = wreck.AddComponent<ShipWreck>();
		refs.baseBoat = Part(wreck, "BaseBoat");
		refs.secondBoat = Part(wreck, "SecondBoat");
		refs.thirdBoat = Part(wreck, "ThirdBoat");
		return wreck;
	}

	// Shown only while its player is the shark.
	static GameObject SharkSkin(string name)
	{
		var skin = EngineDriver.CreatePrefab(name);
		// Instances copy the inactive state, so every shark skin starts hidden.
		skin.SetActive(false);
		var refs = skin.AddComponent<SharkSkinReferences>();
		refs.animator = skin.AddComponent<Animator>();
		// Scaled by the shark's size (10 to 20) with the skin.
		refs.sharkBody = Body(skin, "Body", 1f);
		refs.sharkMouth = Body(skin, "Mouth", 0.6f);
		refs.sharkArrowBase = Part(skin, "ArrowBase");
		refs.foamTrail = Part(skin, "Trail").AddComponent<TrailRenderer>();
		refs.sharkBiteVFX = Part(skin, "BiteVFX").AddComponent<ParticleSystem>();
		return skin;
	}

	static GameObject PickUp(string name, System.Text.Json.JsonElement data)
	{
		var pickUp = EngineDriver.CreatePrefab(name);
		// Each pickup is a bare trigger sphere of radius 3 carrying a PickUpID. Its presetId is
		// set to empty before Assets.Fill is given the pickup's data entry.
		Trigger<SphereCollider>(pickUp, 3f);
		var id = pickUp.AddComponent<PickUpID>();
		id.presetId = "";
		Assets.Fill(id, data);
		return pickUp;
	}

	static GameObject Player()
	{
		var player = EngineDriver.CreatePrefab("Player");
		var pb = player.AddComponent<PlayerBehavior>();
		player.AddComponent<BoltEntity>();
		pb.characterController = player.AddComponent<CharacterController>();
		pb.fisherman = Part(player, "Fisherman");
		pb.paddleBoat = Part(player, "PaddleBoat", false);
		pb.sharkShadow = Part(player, "SharkShadow", false);
		pb.infoDisplay = Part(player, "InfoDisplay");
		pb.infoDisplay.transform.localPosition = new Vector3(0, 10, 0);
		Label(pb.infoDisplay, "Name");
		pb.crown = Part(player, "Crown", false);
		pb.arrowBase = Part(player, "ArrowBase");
		pb.arrow = Part(pb.arrowBase, "Arrow");
		pb.arrowBoatPos = new Vector3(0, 0, 8);
		// TransformVFX and HitVFX must already be in Assets when Register runs.
		pb.transformvfx = Assets.Prefab("TransformVFX");
		pb.healthBar = Part(player, "HealthBar").AddComponent<Slider>();
		pb.crownSFX = Part(player, "CrownSFX").AddComponent<AudioSource>();
		var radar = Part(player, "Radar");
		radar.AddComponent<SphereCollider>();
		pb.radar = radar.AddComponent<Radar>();
		// Reading PickUps here builds any pickup prefabs not yet stored, so the dropper gets all
		// of them. The chained Set calls give its launch settings by field name.
		pb.pickupDropper = player.AddComponent<ArcSpawner>().Set("pickupPrefabs", PickUps).Set("verticalSpeed", 3f).Set("verticalSpeedOffset", 1f)
			.Set("displacementTime", 1f).Set("displacementTimeOffset", 0.25f).Set("spawnAmount", 3);
		// The skills' charge bar, shown only when the player skills are on.
		var slider = Part(player, "ActionSlider", false);
		pb.actionSlider = slider.AddComponent<ActionSliderPanel>();
		pb.actionSlider.backgroundFill = Part(slider, "Background").AddComponent<Image>();
		pb.actionSlider.progressFill = Part(slider, "Progress").AddComponent<Image>();
		pb.actionSlider.mainFill = Part(slider, "Main").AddComponent<Image>();
		pb.actionSlider.doubleTapImg = Label(slider, "DoubleTap");
		pb.actionSlider.dashImg = Label(slider, "Dash");
		pb.actionSlider.superShotImg = Label(slider, "SuperShot");
		pb.growingData = Assets.Growing;
		pb.colors = Assets.PlayerColors;
		pb.movControls = new MovementControlSettings { turnBlendPower = 2f, SpeedAcc = 0.1f, tailSpeed = 1f };
		// The projectile prefab is neither stored nor registered; the player reaches it only
		// through its projectile field.
		var shot = EngineDriver.CreatePrefab("Projectile");
		Trigger<SphereCollider>(shot, 1f);
		var projectile = shot.AddComponent<Projectile>();
		projectile.onHitVFX = Assets.Prefab("HitVFX");
		pb.Set("projectile", projectile);
		return player;
	}

	static GameObject GameData()
	{
		var data = EngineDriver.CreatePrefab("GameData");
		var listener = data.AddComponent<GameDataEventListener>();
		data.AddComponent<BoltEntity>();
		listener.growingData = Assets.Growing;
		listener.matchPlacements = Assets.Placements;
		listener.geometryList = Levels;
		return data;
	}

	static GameObject SharkTarget()
	{
		var target = EngineDriver.CreatePrefab("SharkTarget");
		var shark = target.AddComponent<SharkTargetBehavior>();
		target.AddComponent<BoltEntity>();
		// A box trigger, longer on z (24) than it is wide (8) or high (6).
		var body = Trigger<BoxCollider>(target, 0);
		body.size = new Vector3(8, 6, 24);
		shark.Set("sharkCollider", body).Set("controller", target.AddComponent<CharacterController>()).Set("sharkAnims", target.AddComponent<Animator>())
			.Set("sineFrequency", 1f).Set("magnitude", 1f).Set("turnAmount", 65f);
		shark.movControls = new MovementControlSettings { turnBlendPower = 2f, SpeedAcc = 0.1f, tailSpeed = 1f };
		shark.config = Assets.GameConfig;
		return target;
	}

	static GameObject BonusBoat()
	{
		var boat = EngineDriver.CreatePrefab("BonusBoat");
		var behaviour = boat.AddComponent<BonusBoatBehavior>();
		boat.AddComponent<BoltEntity>();
		var info = Part(boat, "BonusInfo");
		var boats = new BonusBoats();
		// For "brody" this sets brodyBoat to a child named BrodyBoat, and brodyImage to the Image
		// on a brodyIcon child under BonusInfo.
		foreach (var name in new[] { "brody", "hooper", "quint" })
			boats.Set(name + "Boat", Part(boat, char.ToUpper(name[0]) + name.Substring(1) + "Boat")).Set(name + "Image", Part(info, name + "Icon").AddComponent<Image>());
		var avoidance = Part(boat, "Avoidance");
		behaviour.Set("controller", boat.AddComponent<CharacterController>()).Set("speed", 30f).Set("boats", boats).Set("infoDisplay", info)
			.Set("score", 15).Set("avoidanceSphere", Trigger<SphereCollider>(avoidance, 60f));
		return boat;
	}

	/// A row of the end-of-match list.
	public static GameObject FinishEntry()
	{
		// The first call builds the row and stores it, and later calls return the stored row.
		if (Assets.Has("FinishEntry")) return Assets.Prefab("FinishEntry");
		var row = Assets.Add(EngineDriver.CreatePrefab("FinishEntry"));
		// The You label comes preset with its text, and the indicator field gets its GameObject
		// rather than the label.
		row.AddComponent<LeaderboardEntry>().Set("playerName", Label(row, "Name")).Set("playerScore", Label(row, "Score"))
			.Set("expReward", Label(row, "XP")).Set("playerIndicator", Label(row, "You").With(t => t.text = "(you)").gameObject);
		return row;
	}
}
