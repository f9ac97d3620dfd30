/*
 * Gameplay tests run under EngineDriver: melee targeting by sphere and box, a trigger-based
 * proximity collector, a shooter drawing projectiles from a scene pool, timed wave spawning,
 * weighted drop tables, tweened motion, and the PlayFab-backed catalog and wallet. Objects are
 * built inactive through Fixture with their private fields set by reflection, then activated, and
 * time is advanced in frames or seconds to reach each checked moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using NUnit.Framework;
using PlayFab;
using UniRx;
using UnityEngine;
using static CALDEZO.ECS;

namespace CALDEZO.Tests
{
	public class CALDEZOGameplayTests
	{
		[SetUp]
		public void SetUp() => EngineDriver.Reset();

		/// <summary>
		/// A named entity with a sphere collider, active at the given position, with the player id
		/// by default.
		/// </summary>
		static Entity Boat(string name, Vector3 position, EntityId id = EntityId.Player)
		{
			var go = Fixture.Inactive(name, typeof(SphereCollider));
			var e = go.AddEntity(id, position);
			go.SetActive(true);
			return e;
		}

		[Test]
		public void MeleeTargeterFindsEntitiesInItsSphereOrBox()
		{
			new GameObject("Scene", typeof(Scene));
			var near = Boat("Near", new Vector3(0, 0, 2));
			var far = Boat("Far", new Vector3(0, 0, 10));
			// The buoy has a collider but no entity, so it never appears among the targeter's
			// entities.
			new GameObject("Buoy", typeof(SphereCollider)).transform.position = new Vector3(0, 0, 1);
			var targeter = new GameObject("Jaws").AddComponent<Targeter>();
			targeter.SetPrivateField(targeter.transform, "triggerPoint");
			targeter.SetPrivateField((LayerMask)~0, "layerMask");
			targeter.SetPrivateField(TargeterBoundsType.Sphere, "boundsType");
			targeter.SetPrivateField(3f, "radius");
			targeter.SetPrivateField(new Motion.Size3D(2, 2, 30), "boxSize");
			var melee = targeter.gameObject.AddComponent<Melee>();
			melee.SetPrivateField(targeter, "targeter");

			// With a radius of 3 around the origin, Near at z = 2 is inside and Far at z = 10 is
			// not.
			melee.Engage();
			Assert.AreEqual(new[] { near }, targeter.Entities);
			targeter.SetPrivateField(TargeterBoundsType.Box, "boundsType");
			// The 2 × 2 × 30 box reaches along z to both boats; turned 90° about y, its long side
			// lies along x and neither boat is inside.
			CollectionAssert.AreEquivalent(new[] { near, far }, targeter.CastAll());
			targeter.transform.rotation = Quaternion.Euler(0, 90, 0);
			Assert.That(!targeter.CastAll().Any());
		}

		[Test]
		public void ProximityCollectorKeepsAllowedEntitiesAndFindsTheClosest()
		{
			new GameObject("Scene", typeof(Scene));
			var shark = Fixture.Inactive("Shark", typeof(SphereCollider), typeof(ProximityCollector));
			var sense = shark.GetComponent<SphereCollider>();
			// The trigger sphere of radius 5 is the collector's sensing range.
			sense.isTrigger = true;
			sense.radius = 5;
			var collector = shark.GetComponent<ProximityCollector>();
			collector.SetPrivateField(sense, "targetCol");
			collector.SetPrivateField(new List<EntityId> { EntityId.Player }, "allowedTargets");
			shark.AddEntity(EntityId.Enemy);
			shark.SetActive(true);
			var added = 0;
			collector.ObserveEntity().Subscribe(_ => added++);
			var a = Boat("A", new Vector3(0, 0, 3));
			var aHealth = a.gameObject.AddHealth(EntityId.Player, 10);
			a.AddComp(aHealth);
			Boat("Other shark", new Vector3(1, 0, 0), EntityId.Enemy);
			// B's collider sits on a child that points back to B.
			var b = Fixture.Inactive("B").AddEntity(EntityId.Player, new Vector3(0, 0, -1.5f));
			var hull = new GameObject("Hull", typeof(SphereCollider));
			hull.transform.SetParent(b.transform, false);
			// Links the child collider to B, so a hit on the hull is credited to B.
			hull.PassEntityOwner(b);
			b.gameObject.SetActive(true);

			// No frame has run yet, so no trigger entry has been delivered.
			Assert.That(collector.GetCurrentClosest() == Functional.None);
			EngineDriver.RunFrames(3);
			// A and B are the players inside the sphere; the other shark at x = 1 is inside too,
			// but its Enemy id is not allowed. B at 1.5 is nearer than A at 3.
			Assert.AreEqual(2, added);
			Assert.That(collector.GetCurrentClosest() == b);
			// At z = 30, B is outside the sphere and is dropped.
			b.transform.position = new Vector3(0, 0, 30);
			EngineDriver.RunFrames(3);
			Assert.AreEqual(new[] { a }, collector.Entities);
			Assert.That(collector.GetCurrentClosest() == a);
			// With its health at 0, A no longer counts as the closest.
			aHealth.Decrease(a, 10);
			Assert.That(collector.GetCurrentClosest() == Functional.None);
		}

		[Test]
		public void ShooterFiresPooledProjectilesOncePerCooldownAndWaterReturnsThem()
		{
			var bullet = Fixture.Inactive("Bullet", typeof(SphereCollider), typeof(Rigidbody), typeof(Projectile));
			bullet.AddEntity(EntityId.Projectile);
			var pool = ScriptableObject.CreateInstance<ScenePool>();
			pool.SetPrivateField(new Pooling.Config().Set(bullet, 0), "config");
			new GameObject("Scene", typeof(Scene));
			// As when the asset is loaded with the scene.
			pool.SendMessage("Awake");
			var muzzle = new GameObject("Muzzle").transform;
			muzzle.position = new Vector3(0, 1, 2);
			var gun = Fixture.Inactive("Gun", typeof(Shooter));
			var shooter = gun.GetComponent<Shooter>();
			// One shot per second, so the second Fire right after the first makes nothing.
			shooter.SetPrivateField(1f, "rateOfFireInSeconds");
			shooter.SetPrivateField(muzzle, "projectileStart");
			shooter.SetPrivateField(pool, "projectilePool");
			gun.SetActive(true);

			shooter.Fire();
			shooter.Fire();
			Assert.AreEqual(1, pool.Entities.Count);
			Assert.AreEqual(muzzle.position, pool.Entities[0].transform.position);
			// At 1.1 s the cooldown is over.
			EngineDriver.RunSeconds(1.1f);
			shooter.Fire();
			Assert.AreEqual(2, pool.Entities.Count);
			// The first shot, which hit nothing, comes back after its 5 s countdown.
			EngineDriver.RunSeconds(4f);
			Assert.AreEqual(1, pool.Entities.Count);
			var water = new GameObject("Water", typeof(BoxCollider));
			water.GetComponent<BoxCollider>().isTrigger = true;
			// A trigger at the muzzle catches the remaining shot and returns it to the pool.
			water.transform.position = muzzle.position;
			EngineDriver.RunFrames(3);
			Assert.AreEqual(0, pool.Entities.Count);
			Assert.That(pool.GetPool.Entities.All(e => !e.gameObject.activeSelf));
			// Returned projectiles are inactive and have no subscribers left on their disable
			// observable, so a reused one keeps no handlers from its previous flight.
			Assert.That(pool.GetPool.Entities.All(e => !((Subject<Entity>)e.gameObject.OnEntityDisableAsObservable()).HasObservers));
			// GetAvaiable hands back a pooled projectile, active again, and the pool stays at 2.
			var reused = pool.GetAvaiable();
			Assert.That(reused.gameObject.activeSelf && pool.GetPool.Entities.Contains(reused));
			Assert.AreEqual(2, pool.GetPool.Entities.Count);
		}

		[Test]
		public void WaveRunnerSpawnsAfterTheDelayAtEachIntervalAndRepeats()
		{
			var prefab = new GameObject("Drone");
			var spawnee = new Spawnee { Strategy = p => Strategy.Instantiator(prefab).WithPosition(p) };
			// Three units per run, placed by cycling through the two spots at x = 1 and x = 2;
			// repeatCount 1 gives a second run.
			spawnee.SetPrivateField(3, "totalEntitiesToSpawn");
			var wave = new Wave();
			wave.SetPrivateField(spawnee, "spawn");
			wave.SetPrivateField(new[] { 1, 2 }.Select(x => new GameObject("Spot").WithPosition(new Vector3(x, 0, 0)).transform).ToArray(), "locations");
			wave.SetPrivateField(0.5f, "intervalInSeconds");
			wave.SetPrivateField(0.2f, "startDelay");
			wave.SetPrivateField(1, "repeatCount");
			var runner = new GameObject("Runner").AddComponent<WaveRunner>();
			runner.SetPrivateField(10, "maxTotalUnits");
			var spawned = new List<GameObject>();
			runner.EntitySpawned += spawned.Add;

			runner.StartWave(wave);
			// Nothing appears before the 0.2 s start delay; the first unit is there by 0.3 s.
			EngineDriver.RunSeconds(0.1f);
			Assert.AreEqual(0, spawned.Count);
			EngineDriver.RunSeconds(0.2f);
			Assert.AreEqual(1, spawned.Count);
			EngineDriver.RunSeconds(3f);
			// Each run starts again from the first spot: 1, 2, 1 and then 1, 2, 1.
			Assert.AreEqual(new float[] { 1, 2, 1, 1, 2, 1 }, spawned.Select(go => go.transform.position.x));
			// Units disabled as they come out don't keep the wave spawning past its total.
			spawned.Clear();
			runner.EntitySpawned += go => go.SetActive(false);
			runner.StartWave(wave);
			EngineDriver.RunSeconds(5f);
			Assert.AreEqual(6, spawned.Count);
		}

		[Test]
		public void DropTablePicksByWeight()
		{
			var table = new DropTable<EntityId>();
			// DropChance is a non-public nested type; nested in a generic class, it is itself
			// generic and must be closed with EntityId before instances can be made.
			var chance = typeof(DropTable<EntityId>).GetNestedType("DropChance", BindingFlags.NonPublic).MakeGenericType(typeof(EntityId));
			var chances = Array.CreateInstance(chance, 3);
			var weights = new[] { (EntityId.Player, 2f), (EntityId.Enemy, 3f), (EntityId.Pickup, 5f) };
			for (var i = 0; i < weights.Length; i++)
			{
				var c = Activator.CreateInstance(chance);
				chance.GetField("id").SetValue(c, weights[i].Item1);
				chance.GetField("weight").SetValue(c, weights[i].Item2);
				chances.SetValue(c, i);
			}
			table.SetPrivateField(chances, "dropChances");
			UnityEngine.Random.InitState(7);

			// Weights 2, 3 and 5 total 10, so 10000 draws should give about 2000, 3000 and 5000;
			// the seed makes the counts repeatable and 200 is the allowed spread.
			var counts = Enumerable.Range(0, 10000).Select(_ => table.GetRandom()).GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count());
			Assert.AreEqual(2000, counts[EntityId.Player], 200);
			Assert.AreEqual(3000, counts[EntityId.Enemy], 200);
			Assert.AreEqual(5000, counts[EntityId.Pickup], 200);
		}

		[Test]
		public void MotionTweensTransforms()
		{
			var mover = new GameObject("Mover").transform;
			// A 4-unit move over 1 s stands near z = 2 at 0.5 s with 0.05 s frames, and sits
			// exactly on the target after 1.5 s.
			MainThreadDispatcher.StartUpdateMicroCoroutine(Motion.MoveToLinear(() => Time.deltaTime, mover, new Vector3(0, 0, 4), 1f));
			EngineDriver.RunSeconds(0.5f, 0.05f);
			Assert.AreEqual(2f, mover.position.z, 0.25f);
			EngineDriver.RunSeconds(1f, 0.05f);
			Assert.AreEqual(new Vector3(0, 0, 4), mover.position);
			var target = new GameObject("Target").transform;
			target.position = new Vector3(10, 0, 0);
			// The curved move at speed 20 to x = 10 is partway after 0.3 s and lands exactly on
			// the target within the next second.
			MainThreadDispatcher.StartUpdateMicroCoroutine(Motion.MoveToCurved(() => Time.deltaTime, mover, target, 20f, null, CancellationToken.None));
			EngineDriver.RunSeconds(0.3f);
			Assert.That(mover.position.x > 0f && mover.position.x < 10f);
			EngineDriver.RunSeconds(1f);
			Assert.AreEqual(target.position, mover.position);
		}

		[Test]
		public void CatalogSortsThePlayFabItemsByKindAndAWalletFetchBeforeLoginReportsTheError()
		{
			// A bundle is added to the backend catalog, so the fetched list must hold it as a
			// Bundle and every other item as an Item.
			PlayFabBackend.Catalog["starter_bundle"] = new PlayFab.ServerModels.CatalogItem { ItemId = "starter_bundle", Bundle = new PlayFab.ServerModels.CatalogItemBundleInfo() };
			var catalog = new GameObject("Catalog").AddComponent<Catalog>();
			var wallet = catalog.gameObject.AddComponent<Wallet>();
			var fetched = 0;
			var errors = new List<Exception>();
			wallet.ObserveFetchInventory().Subscribe(_ => fetched++, errors.Add);
			EngineDriver.Step();

			catalog.GetPlayFabCatalogue();
			// No player is logged in, so the wallet fetch fails: the subscriber gets the error
			// once and no inventory.
			wallet.FetchPlayFabWallet();
			EngineDriver.RunFrames(2);
			Assert.AreEqual(PlayFabBackend.Catalog.Count, catalog.items.Count);
			Assert.That(catalog.items.All(i => i.type == (i.id == "starter_bundle" ? Catalog.ItemType.Bundle : Catalog.ItemType.Item)));
			Assert.AreEqual(1, errors.Count);
			Assert.AreEqual(0, fetched);
		}
	}
}
