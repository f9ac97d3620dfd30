using Sirenix.OdinInspector;
using UnityEngine;

namespace CALDEZO
{
    /// <summary>
    /// Holds the scene's ECS container and master pool and exposes them through static properties
    /// backed by one instance set in Awake. OnDestroy clears the pool list and the container and
    /// drops the instance, after which RegisterPool returns null.
    /// </summary>
    public class Scene : SerializedMonoBehaviour
    {
        ECS.Container entities;
        Pooling.MasterPool masterPool;
        static Scene instance;

        /// <summary>
        /// Reading either property while no Scene is alive throws a NullReferenceException, because
        /// instance is null.
        /// </summary>
        public static ECS.Container Entities => instance.entities;
        public static Pooling.MasterPool MasterPool => instance.masterPool;

        void Awake()
        {
            instance = this;
            entities = new ECS.Container();
            masterPool = new Pooling.MasterPool("MasterPool");
        }

        void OnDestroy()
        {
            // Clearing the list only drops the pool references; their GameObjects are not
            // destroyed here.
            masterPool.Pools.Clear();
            entities.Clear();
            entities.Dispose();

            instance = null;
        }

        public static Pooling.Pool RegisterPool(Pooling.Config config)
        {
            if (instance == null) return null;

            // Same prefab check that CreatePool makes, so an existing pool comes back without a
            // second search.
            foreach (Pooling.Pool p in instance.masterPool.Pools)
            {
                if (p.Prefab == config.Prefab) return p;
            }

            return Pooling.CreatePool(MasterPool, config);
        }
    }
}
