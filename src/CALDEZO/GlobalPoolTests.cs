using ECS;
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

            [SetUp]
            public void Setup()
            {
                config1 = new Pooling.Config();
                config2 = new Pooling.Config();
                config3 = new Pooling.Config();
                prefab1 = new GameObject("Test");
                prefab2 = new GameObject("Test");
                // config1 and config2 share the same prefab while config3 uses a different one, so
                // shared and separate pool cases can both be set up.
                config1.SetPrivateField(prefab1, "prefab");
                config2.SetPrivateField(prefab1, "prefab");
                config3.SetPrivateField(prefab2, "prefab");
            }

            [TearDown]
            public void TearDown()
            {
                // Only the references are dropped; the test GameObjects created here stay in the
                // scene.
                config1 = null;
                config2 = null;
                config3 = null;
                prefab1 = null;
                prefab2 = null;
            }

            [Test]
            public void PoolGetsAdded()
            {
                var go1 = new GameObject("GO1");
                // This test has no assertion, so it passes whenever no exception is thrown.
                go1.WithActiveFlag(false);
            }

            [Test]
            public void PoolsGetsSharedWhenConfigHasTheSamePrefab()
            {
                // These tests only deactivate the objects they create and assert nothing about
                // pooling.
                var go1 = new GameObject("GO1");
                var go2 = new GameObject("GO2");
                go1.WithActiveFlag(false);
                go2.WithActiveFlag(false);
            }

            [Test]
            public void SamePoolsHaveTheSamePrefabInstance()
            {
                var go1 = new GameObject("GO1");
                var go2 = new GameObject("GO2");
                go1.WithActiveFlag(false);
                go2.WithActiveFlag(false);
            }

            [Test]
            public void NewPoolGetsCreatedWhenDifferentPrefabs()
            {
                var go1 = new GameObject("GO1");
                var go2 = new GameObject("GO2");
                go1.WithActiveFlag(false);
                go2.WithActiveFlag(false);
            }
        }
    }
}
