/*
 * Finds entities inside a sphere or box around triggerPoint, with the shape chosen by boundsType.
 * It fills a fixed collider buffer using Unity's non-allocating overlap queries, then maps each
 * collider's GameObject through Scene.Entities.Lookup. CastAll refills the reactive Entities
 * collection on every call and returns it, so callers hold a view that the next cast replaces.
 */
using static CALDEZO.ECS;
using static CALDEZO.Motion;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Sirenix.Utilities;

namespace CALDEZO
{
    public class Targeter : MonoBehaviour, IEntityProvider, IEntityCollectionProvider
    {
        [SerializeField] TargeterBoundsType boundsType = default;
        [SerializeField] Transform triggerPoint = default;
        [SerializeField] LayerMask layerMask = default;

        [Sirenix.OdinInspector.ShowIf("boundsType", TargeterBoundsType.Sphere)]
        [SerializeField] float radius = default;

        [Sirenix.OdinInspector.ShowIf("boundsType", TargeterBoundsType.Box)]
        [SerializeField] Size3D boxSize = default;

        public ReactiveCollection<Entity> Entities { get; } = new ReactiveCollection<Entity>();
        Subject<Entity> onCast;

        /// <summary>
        /// The non-allocating queries fill at most these 32 slots, so any further overlapping
        /// colliders are not reported in that cast.
        /// </summary>
        readonly Collider[] results = new Collider[32];

        public IObservable<Entity> ObserveEntity()
        {
            // The subject is created on the first request only, so a targeter that is never
            // observed allocates none.
            return onCast ??= new Subject<Entity>();
        }

        /// <summary>
        /// Does a collider cast and tries to find entities.
        /// Use this in melee weapons that aren't animation evented...
        /// Might end up being a little expensive...
        /// </summary>
        public System.Collections.Generic.IEnumerable<Entity> CastAll()
        {
            ClearResults();
            if (boundsType == TargeterBoundsType.Box)
            {
                BoxCast();
            }
            else if (boundsType == TargeterBoundsType.Sphere)
            {
                SphereCast();
            }
            // With any other boundsType no query runs, the buffer stays cleared, and Entities ends
            // up empty.
            Entities.Clear();
            // TakeWhile stops at the first null slot. For example, a 3-hit cast after a 5-hit cast
            // fills slots 0 to 2, and slot 3 was nulled by ClearResults, so only 3 colliders are
            // read.
            Entities.AddRange(results.TakeWhile(h => h != null)
                .Bind(h => Scene.Entities.Lookup(h.gameObject)));//this is where it gets expensive
            return Entities;
        }

        void SphereCast()
        {
            Physics.OverlapSphereNonAlloc(triggerPoint.position, radius, results, layerMask.value);
        }

        void BoxCast()
        {
            // boxSize is halved because OverlapBox takes half-extents, and the box is turned to
            // triggerPoint's rotation.
            Physics.OverlapBoxNonAlloc(triggerPoint.position, (Vector3)boxSize / 2, results, triggerPoint.rotation, layerMask.value);
        }
        void ClearResults()
        {
            for (int i = 0; i < results.Length; i++)
            {
                // Queries fill slots from index 0 upward, so the first null marks the end of the
                // previous cast and every later slot is already null.
                if (results[i] == null) break;
                results[i] = null;
            }
        }
    }
}
