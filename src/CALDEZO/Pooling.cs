/*
 * Object pooling for entity prefabs. A MasterPool owns a holder GameObject and a list of Pools,
 * and each Pool keeps every entity it has instantiated from one prefab. An entity counts as free
 * when its GameObject's activeSelf is false. CreatePool returns the existing pool for a prefab or
 * builds one that pre-instantiates StartAmount entities. The GetAvailable methods reuse a free
 * entity or create a new one, and DisableAll frees every entity at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace CALDEZO
{
    public static class Pooling
    {
        [System.Serializable]
        public class Config
        {
            [SerializeField] private GameObject prefab;
            [SerializeField] private GameObject parentGO;
            [SerializeField] private int startAmount;

            /// <summary>
            /// Leaves parentGO as it is, so a parent set in the inspector survives a Set call.
            /// </summary>
            public Config Set(GameObject go, int startAmount)
            {
                this.prefab = go;
                this.startAmount = startAmount;
                return this;
            }

            public GameObject Prefab => prefab;

            public int StartAmount => startAmount;

            /// <summary>
            /// Yields None when no parent is assigned; GetHolderOrMaster then falls back to the
            /// master pool's holder.
            /// </summary>
            public Option<GameObject> ParentGameObject =>
                parentGO != null 
                ? Functional.Some(parentGO) 
                : (Option<GameObject>) Functional.None;
        }

        public class MasterPool
        {
            public MasterPool(string name)
            {
                MasterPoolHolder = new GameObject(name);
                Pools = new List<Pooling.Pool>();
            }
            public GameObject MasterPoolHolder { get; }
            public List<Pool> Pools { get; }
        }

        public class Pool
        {
            public Pool(Config config, GameObject holder, GameObject prefab = null)
            {
                Config = config;
                // A prefab passed in is used as it is; otherwise the config's prefab goes through
                // WithActiveFlag(false), the same call DisableAll uses to free entities.
                Prefab = prefab ?? (config.Prefab).WithActiveFlag(false);
                Holder = holder;
                Entities = new List<ECS.Entity>();
                // Pre-fills the pool at the holder's position; a StartAmount of zero or less
                // creates nothing.
                for (int i = 0; i < config.StartAmount; i++)
                {
                    Pooling.CreatePoolObject(this, holder.GetPos(), Quaternion.identity);
                }
            }
            public GameObject Prefab { get; }
            public GameObject Holder { get; set; }
            public List<ECS.Entity> Entities { get; }
            public Config Config { get; }

            /// <summary>
            /// Every instance is recorded in Entities, which is the only list the GetAvailable
            /// methods search. If the prefab has no ECS.Entity component, GetComponent returns null
            /// and a null entry is added.
            /// </summary>
            public ECS.Entity Instantiate()
            {
                var go = Prefab.Instantiate();
                var ent = go.GetComponent<ECS.Entity>();
                Entities.Add(ent);
                return ent;
            }

            public ECS.Entity Instantiate(Motion.Point point, Quaternion rot)
            {
                var go = Prefab.Instantiate(point, rot);
                var ent = go.GetComponent<ECS.Entity>();
                Entities.Add(ent);
                return ent;
            }
        }

        /// <summary>
        /// The loop has no break, so it picks the last free entity. For example, with [A free, B
        /// active, C free] it returns C. The entity is moved but left inactive, so a later scan can
        /// still return it.
        /// </summary>
        public static ECS.Entity GetAvailableNoActivate(this Pool pool, Motion.Point pos, Quaternion rot)
        {
            ECS.Entity result = null;
            foreach (var e in pool.Entities)
            {
                if (e.gameObject.activeSelf) continue;
                result = e;
            }
            if (result == null)
            {
                result = pool.CreatePoolObject(pos, rot);
            }

            return result.WithPosition(pos).WithRotation(rot);
        }

        /// <summary>
        /// Activates the entity it returns but keeps the position and rotation it had.
        /// </summary>
        public static ECS.Entity GetAvailable(this Pool pool)
        {
            ECS.Entity result = null;
            foreach (var e in pool.Entities)
            {
                if (e.gameObject.activeSelf) continue;
                result = e;
            }
            if (result == null)
            {
                result = pool.CreatePoolObject();
            }

            result.WithActiveFlag(true);
            return result;
        }

        /// <summary>
        /// Same search as above, but the entity is both positioned and activated before it is
        /// returned.
        /// </summary>
        public static ECS.Entity GetAvailable(this Pool pool, Motion.Point pos, Quaternion rot)
        {
            ECS.Entity result = null;
            foreach (var e in pool.Entities)
            {
                if (e.gameObject.activeSelf) continue;
                result = e;
            }
            if (result == null)
            {
                result = pool.CreatePoolObject(pos, rot);
            }

            return result.WithPosition(pos).WithRotation(rot).WithActiveFlag(true);
        }

        /// <summary>
        /// New entities are parented under Holder when one is set, which keeps them grouped under
        /// the pool's parent or the master holder.
        /// </summary>
        private static ECS.Entity CreatePoolObject(this Pool pool)
        {
            var entity = pool.Instantiate();
            if (pool.Holder != null)
            {
                entity.WithParent(pool.Holder);
            }

            return entity;
        }

        private static ECS.Entity CreatePoolObject(this Pool pool, Motion.Point pos, Quaternion rot)
        {
            var entity = pool.Instantiate(pos, rot);
            if (pool.Holder != null)
            {
                entity.WithParent(pool.Holder);
            }

            return entity;
        }

        public static void DisableAll(this Pool pool)
        {
            pool.Entities.ForEachDo(e => { e.gameObject.WithActiveFlag(false); });
        }

        /// <summary>
        /// Both filters are lazy, so they reflect active states at the moment the result is
        /// enumerated, not when it was built.
        /// </summary>
        public static IEnumerable<ECS.Entity> FromActive(this Pool pool) =>
            pool.Entities.Where(e => e.gameObject.activeSelf);

        public static IEnumerable<ECS.Entity> FromInactive(this Pool pool) =>
            pool.Entities.Where(e => !e.gameObject.activeSelf);

        /// <summary>
        /// Pools are matched by prefab reference. A config whose prefab already has a pool gets
        /// that pool back unchanged, whatever its own parent or StartAmount.
        /// </summary>
        public static Pool CreatePool(this MasterPool mp, Config config)
        {
            if (mp.Pools.Count == 0)
                return new Pool(config, mp.GetHolderOrMaster(config))
                    .Pipe(p => { mp.Pools.Add(p); });

            return mp.Pools.FirstOrNone(p => p.Prefab == config.Prefab)
                .Match(
                    () => new Pool(config, mp.GetHolderOrMaster(config))
                        .Pipe(p => { mp.Pools.Add(p); }),
                    p => p);
        }

        private static GameObject GetHolderOrMaster(this MasterPool mp, Config config) =>
            config.ParentGameObject.Match(
                () => mp.MasterPoolHolder,
                h => h);
    }
}
