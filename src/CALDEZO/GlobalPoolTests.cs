/*
 * Unit tests for the scene-wide pool registry reached through Scene.RegisterPool and
 * Scene.MasterPool. Setup builds three configs before each test: two point at the same prefab1
 * object and one at prefab2. It then adds a Scene component so a master pool exists, and TearDown
 * destroys those objects along with the master pool's holder. The tests check that registering
 * configs with the same prefab reuses one pool, while a different prefab adds a second entry.
 */
using static CALDEZO.ECS;
using NUnit.Framework;
using UnityEngine;

namespace CALDEZO
{
    namespace Tests
    {
        public class GlobalPoolTests
        {
            Pooling.Config config1;
            Pooling.Config config2;
            Pooling.Config config3;

            GameObject prefab1;
            GameObject prefab2;
            GameObject scene;

            [SetUp]
            public void Setup()
            {
                config1 = new Pooling.Config();
                config2 = new Pooling.Config();
                config3 = new Pooling.Config();
                prefab1 = new GameObject("Test");
                // prefab2 has the same name "Test" as prefab1.
                // NewPoolGetsCreatedWhenDifferentPrefabs still expects a separate pool for it, so
                // pools are told apart by the prefab object and not by its name.
                prefab2 = new GameObject("Test");
                config1.SetPrivateField(prefab1, "prefab");
                config2.SetPrivateField(prefab1, "prefab");
                config3.SetPrivateField(prefab2, "prefab");
                // Scene.Awake makes the master pool that RegisterPool fills.
                scene = new GameObject("Scene", typeof(Scene));
            }

            [TearDown]
            public void TearDown()
            {
                // The test GameObjects created here are destroyed, then the references dropped.
                Object.Destroy(prefab1);
                Object.Destroy(prefab2);
                // The holder is reached through Scene.MasterPool rather than through a field of
                // this fixture, so it is destroyed explicitly next to the scene object itself.
                Object.Destroy(Scene.MasterPool.MasterPoolHolder);
                Object.Destroy(scene);
                config1 = null;
                config2 = null;
                config3 = null;
                prefab1 = null;
                prefab2 = null;
            }

            [Test]
            public void PoolGetsAdded()
            {
                var pool = Scene.RegisterPool(config1);
                Assert.That(Scene.MasterPool.Pools.Count == 1);
                Assert.That(Scene.MasterPool.Pools[0] == pool);
            }

            [Test]
            public void PoolsGetsSharedWhenConfigHasTheSamePrefab()
            {
                var pool1 = Scene.RegisterPool(config1);
                var pool2 = Scene.RegisterPool(config2);
                // config1 and config2 are separate Config instances, so the shared pool is decided
                // by the prefab they carry, not by the config object.
                Assert.That(pool1 == pool2);
                Assert.That(Scene.MasterPool.Pools.Count == 1);
            }

            [Test]
            public void SamePoolsHaveTheSamePrefabInstance()
            {
                var pool1 = Scene.RegisterPool(config1);
                var pool2 = Scene.RegisterPool(config2);
                Assert.That(pool1.Prefab == prefab1);
                Assert.That(pool2.Prefab == prefab1);
            }

            [Test]
            public void NewPoolGetsCreatedWhenDifferentPrefabs()
            {
                var pool1 = Scene.RegisterPool(config1);
                var pool3 = Scene.RegisterPool(config3);
                // The count of 2 confirms that the second registration appended a pool rather than
                // replacing the first one.
                Assert.That(pool1 != pool3);
                Assert.That(Scene.MasterPool.Pools.Count == 2);
            }
        }
    }
}
