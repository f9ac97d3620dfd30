/*
 * Unit tests for Pooling that build a MasterPool and a pool directly, without a Scene component.
 * The tests then drive it through GetAvailable, GetAvailableNoActivate, DisableAll, FromActive and
 * FromInactive. Each test hands out instances and deactivates chosen ones with
 * WithActiveFlag(false). It then asserts which entity comes back, the active state of every entry,
 * and the order in which filtered entities are returned. Setup gives every test a fresh master
 * pool with one pool for a prefab carrying PooledEntity. TearDown destroys every entity in every
 * pool, then the holder and the prefab.
 */
using NUnit.Framework;
using Unity.Linq;
using UnityEngine;
using static CALDEZO.ECS;
using System.Linq;

namespace CALDEZO
{
    namespace Tests
    {
        /// <summary>
        /// The concrete entity the tests' prefabs carry; a pool hands out ECS.Entity instances.
        /// </summary>
        public class PooledEntity : ECS.Entity { }

        /// <summary>
        /// The tests read pool.Entities by index, so they rely on entities being appended in the
        /// order they are created.
        /// </summary>
        public class PoolingTests
        {
            Pooling.MasterPool mp;
            Pooling.Pool pool;
            GameObject prefab;

            [SetUp]
            public void Setup()
            {
                var config = new Pooling.Config();
                prefab = new GameObject("Test", typeof(PooledEntity));
                config.SetPrivateField(prefab, "prefab");
                mp = new Pooling.MasterPool("Master Pool");
                pool = Pooling.CreatePool(mp, config);
            }

            [TearDown]
            public void TearDown()
            {
                // This walks all pools in the master pool, not just the Setup one, so the extra
                // pools made by the start-amount tests are cleaned up too.
                foreach (var pool in mp.Pools)
                {
                    foreach (var entity in pool.Entities)
                    {
                        Object.Destroy(entity.gameObject);
                    }
                }
                Object.Destroy(mp.MasterPoolHolder);
                Object.Destroy(prefab);
                mp = null;
                pool = null;
                prefab = null;
            }

            /// <summary>
            /// The Test2 prefab carries no PooledEntity, which is enough here because only pool
            /// registration is checked, not handing out instances.
            /// </summary>
            [Test]
            public void CreatesNewPoolInMasterPoolWhenNoneExists()
            {
                var config = new Pooling.Config();
                config.SetPrivateField(new GameObject("Test2"), "prefab");
                var pool2 = Pooling.CreatePool(mp, config);
                Assert.That(mp.Pools.Count == 2);
                Assert.That(pool != pool2);
            }

            [Test]
            public void UsesExistingPoolInMasterPoolWhenItSharesTheSamePrefab()
            {
                var config = new Pooling.Config();
                config.SetPrivateField(prefab, "prefab");
                // Reusing the same prefab object returns the Setup pool itself, so pool2 and pool
                // are the same reference.
                var pool2 = Pooling.CreatePool(mp, config);
                Assert.That(mp.Pools.Count == 1);
                Assert.That(pool == pool2);
            }

            [Test]
            public void CreateNewWhenAllAreActive()
            {
                Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                // None of the four instances is released between calls, so each call has to add a
                // new entity; the assertion expects exactly four distinct entries.
                Assert.That(pool.Entities.Distinct().Count() == 4);
            }

            [Test]
            public void GetOnlyAvailableBecauseRestAreActive()
            {
                var pod = Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                pod.gameObject.WithActiveFlag(false);
                var pod2 = Pooling.GetAvailable(pool);
                // Deactivating the first instance frees it, so the fifth call returns that same
                // object instead of creating a fifth entity.
                Assert.That(pod == pod2);
            }

            [Test]
            public void CanSetRotationAndPositionWhenGettingAvailable()
            {
                var pod = Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                Pooling.GetAvailable(pool);
                pod.gameObject.WithActiveFlag(false);
                // The reused instance is reset to the origin first, so the later equality checks
                // can only pass because GetAvailable placed it at p and r.
                pod.transform.position = Vector3.zero;
                pod.transform.rotation = Quaternion.identity;
                var p = new Vector3(5, 5, 5);
                var r = Quaternion.Euler(45, 90, 45);
                Pooling.GetAvailable(pool, p, r);
                Assert.That(pod.transform.position == p);
                Assert.That(pod.transform.rotation == r);
                // The same goes for a reused instance handed out without activating it.
                pod.gameObject.WithActiveFlag(false);
                Assert.That(Pooling.GetAvailableNoActivate(pool, Vector3.zero, Quaternion.identity) == pod);
                Assert.That(pod.transform.position == Vector3.zero && pod.transform.rotation == Quaternion.identity);
            }

            [Test]
            public void NoneAreActiveAfterDisableAll()
            {
                // This hands out 8 instances, then deactivates indices 0, 2, 4 and 6, leaving 1,
                // 3, 5 and 7 active, so the first assertion holds before DisableAll runs.
                for (int i = 0; i < 8; i++)
                {
                    Pooling.GetAvailable(pool);
                }
                for (int i = 0; i < 4; i++)
                {
                    pool.Entities[i * 2].gameObject.WithActiveFlag(false);
                }
                Assert.That(pool.Entities.Any(go => go.gameObject.activeInHierarchy));
                Pooling.DisableAll(pool);
                Assert.That(pool.Entities.All(go => !go.gameObject.activeInHierarchy));
            }

            [Test]
            public void GetsAllInactive()
            {
                var list = new System.Collections.Generic.List<GameObject>();
                for (int i = 0; i < 10; i++)
                {
                    var pod = Pooling.GetAvailable(pool);
                }
                // Indices 0, 2, 4, 6 and 8 are deactivated and collected in that order.
                // SequenceEqual therefore requires FromInactive to return them in pool.Entities
                // order.
                for (int i = 0; i < 5; i++)
                {
                    var go = pool.Entities[i * 2];
                    go.gameObject.WithActiveFlag(false);
                    list.Add(go.gameObject);
                }
                var inactives = Pooling.FromInactive(pool);
                Assert.That(list.SequenceEqual(inactives.Select(e => e.gameObject)));
            }

            [Test]
            public void GetsAllActive()
            {
                var list = new System.Collections.Generic.List<MonoBehaviour>();
                for (int i = 0; i < 10; i++)
                {
                    // The returned entity is cast to MonoBehaviour so it can sit in the same list
                    // that FromActive is compared against.
                    list.Add((MonoBehaviour)Pooling.GetAvailable(pool));
                }
                for (int i = 0; i < 5; i++)
                {
                    var go = pool.Entities[i * 2];
                    go.gameObject.WithActiveFlag(false);
                    // Leaves the 5 active instances in the list.
                    list.Remove(go);
                }
                // After the removals the list holds indices 1, 3, 5, 7 and 9 in order. FromActive
                // must yield exactly those, in the same order.
                Assert.That(list.SequenceEqual(Pooling.FromActive(pool)));
            }

            [Test]
            public void CreatesGameObjectsOnInitAndParentToMasterPoolHolder()
            {
                var config = new Pooling.Config();
                config.SetPrivateField(5, "startAmount");
                config.SetPrivateField(new GameObject("Test1", typeof(PooledEntity)), "prefab");
                var pool2 = Pooling.CreatePool(mp, config);
                Assert.That(pool2.Entities.Count == 5);
                // The holder must have exactly 5 children. The pool from Setup, whose config sets
                // no startAmount, must therefore contribute none of its own.
                Assert.That(mp.MasterPoolHolder.Children().Count() == 5);
            }

            [Test]
            public void ParentsToDesignatedHolder()
            {
                var config = new Pooling.Config();
                var dummyPoddingParent = new GameObject("Parent");
                config.SetPrivateField(5, "startAmount");
                config.SetPrivateField(new GameObject("Test1", typeof(PooledEntity)), "prefab");
                config.SetPrivateField(dummyPoddingParent, "parentGO");
                // Checking that the parent starts empty makes sure the 5 children counted
                // afterwards come from CreatePool.
                Assert.That(!dummyPoddingParent.Children().Any());
                var pool2 = Pooling.CreatePool(mp, config);
                Assert.That(dummyPoddingParent.Children().Count() == 5);
            }
        }
    }
}
