/*
 * A ScriptableObject asset that registers a pool from its config when the asset awakes and hands
 * out entities from it. It keeps a reactive list of the entities currently handed out. Each fetch
 * adds the entity to Entities and subscribes to that entity's next disable, which removes it
 * again. Observers of Entities therefore see each checkout and each return as it happens.
 */
using System;
using System.Collections.Generic;
using static CALDEZO.ECS;
using static CALDEZO.Motion;
using UnityEngine;
using UniRx;
using Sirenix.OdinInspector;
using UniRx.Triggers;

namespace CALDEZO
{
    [CreateAssetMenu(fileName = "ScenePool", menuName = "Config/Pool")]
    public class ScenePool : SerializedScriptableObject, IEntityCollectionProvider
    {
        [SerializeField]
        private Pooling.Config config;

        private Pooling.Pool pool;

        public ReactiveCollection<Entity> Entities { get; } = new ReactiveCollection<Entity>();

        /// <summary>
        /// The pool is registered once per asset load, and both GetAvaiable overloads rely on it
        /// having been set here.
        /// </summary>
        private void Awake()
        {
            pool = Scene.RegisterPool(config);
        }

        public Entity GetAvaiable()
        {
            Entity entity = Pooling.GetAvailable(pool);
            // Each fetch subscribes for the next disable only, so an entity reused from the pool
            // holds one handler at a time.
            entity.GameObject.OnEntityDisableAsObservable().Take(1).Subscribe(Observer.Create<Entity>(OnEntityDisable));
            Entities.Add(entity);
            return entity;
        }

        public Entity GetAvaiable(Point pos, Quaternion rot)
        {
            Entity entity = Pooling.GetAvailable(pool, pos, rot);
            entity.GameObject.OnEntityDisableAsObservable().Take(1).Subscribe(Observer.Create<Entity>(OnEntityDisable));
            Entities.Add(entity);
            return entity;
        }

        private void OnEntityDisable(Entity e)
        {
            Entities.Remove(e);
        }

        public Pooling.Pool GetPool => pool;
    }
}
