/*
 * Tests for the entity-component layer: entities gathering their components and registering in the
 * scene, health changes and their kinds, attackers and healers acting through HealthModifer, and
 * entity providers feeding a stat collection. The Fixture helpers build each object inactive,
 * write its serialized private fields by reflection and only then activate it, so Awake and
 * OnEnable see the values as after a scene load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using static CALDEZO.ECS;

namespace CALDEZO.Tests
{
	/// <summary>
	/// Sets up objects as a scene load would: serialized values first, then Awake.
	/// </summary>
	static class Fixture
	{
		/// <summary>
		/// Private instance members only; public or static ones are not found with these flags.
		/// </summary>
		const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;

		// For fields declared on a base class, which SetPrivateField does not see.
		public static void SetBaseField<TDeclaring>(this object obj, object value, string fieldName) =>
			typeof(TDeclaring).GetField(fieldName, Hidden).SetValue(obj, value);

		/// <summary>
		/// Calls a non-public, parameterless instance method by name, as Unity calls a message such
		/// as Awake.
		/// </summary>
		public static void SendMessage(this object obj, string message) => obj.GetType().GetMethod(message, Hidden).Invoke(obj, null);

		/// <summary>
		/// The object is deactivated before any component is added, so none of them wakes until
		/// SetActive(true).
		/// </summary>
		public static GameObject Inactive(string name, params Type[] components)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			foreach (var t in components) go.AddComponent(t);
			return go;
		}

		public static Entity AddEntity(this GameObject go, EntityId id, Vector3 position = default)
		{
			var e = go.AddComponent<PooledEntity>();
			typeof(Entity).GetProperty(nameof(Entity.Id)).SetValue(e, id);
			go.transform.position = position;
			return e;
		}

		public static T WithId<T>(this T comp, ComponentId id) where T : RhinoComponent
		{
			// This is the backing field of the ComponentId auto-property, which holds its value.
			comp.SetBaseField<RhinoComponent>(id, "<ComponentId>k__BackingField");
			return comp;
		}

		public static T Config<T>(EntityId id, float value) where T : ScriptableObject
		{
			var config = ScriptableObject.CreateInstance<T>();
			// The dictionary has one entry, so only that id has a configured value.
			config.SetPrivateField(new Dictionary<EntityId, float> { [id] = value }, "<Values>k__BackingField");
			return config;
		}

		public static Health AddHealth(this GameObject go, EntityId id, float max)
		{
			var health = go.AddComponent<Health>().WithId(ComponentId.Health);
			// The maximum is the value the config gives to id.
			health.SetPrivateField(Config<HealthConfig>(id, max), "config");
			return health;
		}
	}

	/// <summary>
	/// Concrete types, so the tests can add a StatCollection component and create its config asset.
	/// </summary>
	public class Score : StatCollection { }
	public class ScoreConfig : StatCollectionConfig { }

	public class CALDEZOEntityTests
	{
		[SetUp]
		public void SetUp() => EngineDriver.Reset();

		[Test]
		public void EntityAttachesItsComponentsAndRegistersInTheScene()
		{
			new GameObject("Scene", typeof(Scene));
			var go = Fixture.Inactive("Boat");
			var health = go.AddHealth(EntityId.Player, 100);
			go.AddComponent<HealthDecay>().WithId(ComponentId.HealthDecay);
			// The entity is added after its components and the object activated last, so on waking
			// it finds Health and HealthDecay already present.
			var e = go.AddEntity(EntityId.Player);
			go.SetActive(true);

			Assert.That(health.Owner == e && e.HasComp(ComponentId.Health) && e.HasComp(ComponentId.HealthDecay));
			Assert.That(!e.HasComp(ComponentId.Melee));
			Assert.AreEqual(health, e.GetComp<Health>(ComponentId.Health));
			Assert.That(e.GetCompSafe<Health>().IsSome());
			Assert.That(!e.GetCompSafe<HealthEvents>().IsSome());
			e.RemoveComp(ComponentId.HealthDecay);
			Assert.That(!e.HasComp(ComponentId.HealthDecay) && !e.GetCompSafe<HealthDecay>().IsSome());
			var events = go.AddComponent<HealthEvents>().WithId(ComponentId.HealthEvents);
			e.AddComp(events);
			Assert.That(events.Owner == e && e.HasComp(ComponentId.HealthEvents));
			Assert.AreEqual(new[] { events }, go.GetInterfacesUnsafe<IEntityProvider>());
			// WithLayer takes a mask that selects one layer.
			Assert.AreEqual(8, e.WithLayer(1 << 8).GameObject.layer);
			Assert.AreEqual(31, go.WithLayer(1 << 31).layer);

			e.AddTag(Tag.Player | Tag.Pickup);
			e.RemoveTag(Tag.Player);
			Assert.That(!e.HasTag(Tag.Player) && e.HasTag(Tag.Pickup));

			Assert.AreEqual(e, Scene.Entities[go]);
			// The step completes the Destroy, which also removes the entity from Scene.Entities.
			UnityEngine.Object.Destroy(go);
			EngineDriver.Step();
			Assert.That(!Scene.Entities.ContainsKey(go));
		}

		[Test]
		public void HealthReportsEachKindOfChange()
		{
			new GameObject("Scene", typeof(Scene));
			var go = Fixture.Inactive("Boat");
			var health = go.AddHealth(EntityId.Player, 100);
			var e = go.AddEntity(EntityId.Player);
			go.SetActive(true);
			var seen = new List<HealthChangeType>();
			health.HealthChangeObservers.Add(Observer.Create<HealthChange>(hc => seen.Add(hc.healthChangeType)));

			// Against a maximum of 100: 100 - 30 = 70 is Damage with a delta of -30; +10 to 80 is
			// Heal; +50 would pass 100 and counts as Replenish; -150 is Death; +20 from dead is
			// Revive.
			Assert.AreEqual(-30f, health.Decrease(e, 30).Delta);
			health.Increase(e, 10);
			health.Increase(e, 50);
			health.Decrease(e, 150);
			Assert.That(!health.IsAlive);
			health.Increase(e, 20);
			// After ModifyMaxHealth with 10 the amount reads 10. Passing true with 40 brings the
			// amount to 40 as well, so it equals the maximum and Percentage is 1.
			health.ModifyMaxHealth(e, 10);
			Assert.AreEqual(new[] { HealthChangeType.Damage, HealthChangeType.Heal, HealthChangeType.Replenish,
				HealthChangeType.Death, HealthChangeType.Revive, HealthChangeType.MaxChange }, seen);
			Assert.AreEqual(10f, health.Amount);
			health.ModifyMaxHealth(e, 40, true);
			Assert.AreEqual(40f, health.Amount);
			Assert.AreEqual(1f, health.Percentage);
		}

		[Test]
		public void HealthModiferAppliesConfiguredPowerAndReportsKills()
		{
			new GameObject("Scene", typeof(Scene));
			var boat = Fixture.Inactive("Boat");
			var health = boat.AddHealth(EntityId.Player, 100);
			var events = boat.AddComponent<HealthEvents>();
			// Only damage and death are flagged, so the heal reaches no HealthEvents observer.
			events.AddEventFlag(HealthEvents.HealthEventType.Damaged | HealthEvents.HealthEventType.Died);
			var boatEntity = boat.AddEntity(EntityId.Player);
			var shark = Fixture.Inactive("Shark", typeof(HealthModifer));
			shark.AddEntity(EntityId.Enemy);
			var bite = shark.GetComponent<HealthModifer>();
			bite.SetPrivateField(Fixture.Config<AttackerConfig>(EntityId.Enemy, 40), "attackerConfig");
			var medic = Fixture.Inactive("Medic", typeof(HealthModifer));
			medic.AddEntity(EntityId.Player);
			var heal = medic.GetComponent<HealthModifer>();
			heal.SetPrivateField(HealthModifierType.Healer, "healthModifierType");
			heal.SetPrivateField(Fixture.Config<HealerConfig>(EntityId.Player, 15), "healerConfig");
			boat.SetActive(true);
			shark.SetActive(true);
			medic.SetActive(true);
			int kills = 0, damaged = 0, healed = 0;
			var reported = new List<Entity>();
			bite.ObserveKilled.Subscribe(_ => kills++);
			events.ObserveDamage().Subscribe(_ => damaged++);
			events.ObserverHeal().Subscribe(_ => healed++);
			events.ObserveEntity().Subscribe(reported.Add);

			// Power keeps the configured 40 even once a mod is added; the mod acts in Modify,
			// where the boat target doubles a bite to 80: 100 - 80 = 20, the heal of 15 gives 35,
			// and a second 80 kills, counted once by ObserveKilled.
			Assert.AreEqual(40f, bite.Power);
			// Bites on a boat hit twice as hard.
			bite.PowerMods.Add(m => (m.target, m.target.Where(t => t.Id == EntityId.Player).IsSome() ? m.power * 2 : m.power));
			Assert.AreEqual(40f, bite.Power);
			Assert.AreEqual(HealthChangeType.Damage, bite.Modify(health).modifyResults);
			Assert.AreEqual(20f, health.Amount);
			Assert.AreEqual(HealthChangeType.Heal, heal.Modify(health).modifyResults);
			Assert.AreEqual(35f, health.Amount);
			Assert.AreEqual(0, kills);
			Assert.AreEqual(HealthChangeType.Death, bite.Modify(health).modifyResults);
			Assert.AreEqual(1, kills);
			// Modified keeps the result of the last Modify.
			Assert.AreEqual(HealthChangeType.Death, bite.Modified.Value.modifyResults);
			Assert.AreEqual(1, damaged);
			Assert.AreEqual(0, healed);
			// The boat is reported twice, once for the damage and once for the death; the killing
			// bite counts as a death rather than damage, so damaged stays 1.
			Assert.AreEqual(new[] { boatEntity, boatEntity }, reported);
		}

		[Test]
		public void ProvideForHandlersFeedsEnabledEntitiesToAStatCollection()
		{
			new GameObject("Scene", typeof(Scene));
			var pickup = Fixture.Inactive("Pickup", typeof(ObservableEntityOnEnable));
			pickup.AddEntity(EntityId.Pickup);
			var rock = Fixture.Inactive("Rock", typeof(ObservableEntityOnEnable));
			rock.AddEntity(EntityId.None);
			var config = ScriptableObject.CreateInstance<ScoreConfig>();
			config.SetBaseField<StatCollectionConfig>(new Dictionary<EntityId, float> { [EntityId.Pickup] = 5 }, "<Values>k__BackingField");
			var score = new GameObject("Score").AddComponent<Score>();
			score.SetBaseField<StatCollection>(config, "config");
			// Each collected amount is doubled, so the pickup's configured 5 becomes 10.
			score.CollectionMods.Add(c => (c.original, c.amount * 2));
			var wiring = Fixture.Inactive("Wiring", typeof(ProvideForHandlers));
			// providers and handlers are set while Wiring is still inactive, before it wakes and
			// connects them.
			wiring.GetComponent<ProvideForHandlers>().SetPrivateField(new IEntityProvider[] { pickup.GetComponent<ObservableEntityOnEnable>(), rock.GetComponent<ObservableEntityOnEnable>() }, "providers");
			wiring.GetComponent<ProvideForHandlers>().SetPrivateField(new IEntityHandler[] { score }, "handlers");
			wiring.SetActive(true);
			var amounts = new List<float>();
			score.AmountChanged.Subscribe(amounts.Add);

			pickup.SetActive(true);
			rock.SetActive(true);
			pickup.SetActive(false);
			pickup.SetActive(true);
			// The first 0 arrives before any pickup is enabled. Each enable of the pickup adds 10,
			// while the rock, whose EntityId.None has no configured value, changes nothing.
			Assert.AreEqual(new[] { 0f, 10f, 20f }, amounts);
		}

	}
}
