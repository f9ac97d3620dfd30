using System;
using System.Collections.Generic;
using System.Linq;
using static CALDEZO.ECS;
using MoreLinq;
using UniRx;
using UnityEngine;

namespace CALDEZO
{
	public class ProximityCollector : RhinoComponent, IEntityProvider, IEntityCollectionProvider
	{
		[SerializeField] private Collider targetCol;
		[SerializeField] private List<ECS.EntityId> allowedTargets;
		public ReactiveCollection<ECS.Entity> Entities { get; } = new ReactiveCollection<ECS.Entity>();

		private IObserver<HealthChange> deathObserver;

		public IObservable<ECS.Entity> ObserveEntity() {
			return Entities.ObserveAdd().Select(e => e.Value);
		}

		private void OnDisable () {
			foreach (var e in Entities) e.GetCompSafe<Health> ().ForEach (h => h.HealthChangeObservers.Remove (deathObserver));
			Entities.Clear ();
		}

		private void Awake () {
			// Both subscriptions are never disposed, so they last as long as the trigger object.
			targetCol.gameObject.OnEntityTriggerEnterAsObservable ().Subscribe (OnTargetEnteredProximity);
			targetCol.gameObject.OnEntityTriggerExitAsObservable ().Subscribe (OnTargetExitedProximity);

			// The observer is built once so the same instance can later be found and removed from
			// a health's observer list.
			deathObserver = Observer.Create<HealthChange> (RemoveEntity);
		}

		private void RemoveEntity (HealthChange hc) {
			// The observer is detached only if the entity was still in the collection.
			if (hc.healthChangeType == HealthChangeType.Death && Entities.Remove (hc.health.Owner)) {
				hc.health.HealthChangeObservers.Remove (deathObserver);
			}
		}

		private void OnTargetEnteredProximity (ECS.Entity entity) {
			if (!IsAllowedToTarget (entity)) return;

			Entities.Add (entity);
			entity.GetCompSafe<Health> ().ForEach (h => h.HealthChangeObservers.Add (deathObserver));
		}

		private void OnTargetExitedProximity (ECS.Entity entity) {
			if (Entities.Remove (entity)) {
				entity.GetCompSafe<Health> ().ForEach (h => h.HealthChangeObservers.Remove (deathObserver));
			}
		}

		public Option<ECS.Entity> GetCurrentClosest () {
			// Handles the empty case, a single entity, and many entities; the closest is found by
			// squared distance, so no square root is taken. MinBy is named through MoreEnumerable,
			// as System.Linq has one too; it yields every closest entity, and the first is taken.
			return Entities.Match (
				() => Functional.None,
				Functional.Some,
				ts => Functional.Some (MoreEnumerable.MinBy (ts, tar => Vector.DistSqr (tar.GetPos (), transform.GetPos ())).First ())
			);
		}

		public bool IsAllowedToTarget (ECS.Entity target) {
			// A linear search over the allowed ids.
			return allowedTargets.Contains(target.Id);
		}
	}
}
