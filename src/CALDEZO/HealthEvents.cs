/*
 * Republishes a sibling Health component's changes as filtered reactive streams. Attach adds a
 * Subject to that Health's observer list. Each Observe method filters the Subject by change type
 * and by the eventType mask, which is read again on every event, so AddEventFlag and
 * RemoveEventFlag also change streams that already have subscribers. ObserveEntity maps passing
 * events to the owning entity, and OnDestroy completes and disposes the Subject.
 */
using System;
using static CALDEZO.ECS;
using UniRx;
using UnityEngine;

namespace CALDEZO
{
	public class HealthEvents : RhinoComponent, IEntityProvider
	{
		[Flags]
		public enum HealthEventType
		{
			Healed = 1,
			Damaged = 1 << 1,
			Replenished = 1 << 2,
			Died = 1 << 3,
			Revived = 1 << 4,
			MaxChanged = 1 << 5,
			/// <summary>
			/// All is a bit of its own, not the union of the others; HasFlag treats it as enabling
			/// every change type.
			/// </summary>
			All = 1 << 6
		}

		[SerializeField] HealthEventType eventType;

		[NonSerialized] Subject<HealthChange> healthChange = new Subject<HealthChange> ();

		/// <summary>
		/// Feeds the streams below from the Health on the same GameObject.
		/// </summary>
		public override void Attach (Entity owner) {
			base.Attach (owner);
			GetComponent<Health> ().HealthChangeObservers.Add (healthChange);
		}

		public IObservable<HealthChange> ObserveDamage () {
			return healthChange.Where (hc => hc.healthChangeType == HealthChangeType.Damage && HasFlag (HealthEventType.Damaged));
		}

		public IObservable<HealthChange> ObserverDeath () {
			return healthChange.Where (hc => hc.healthChangeType == HealthChangeType.Death && HasFlag (HealthEventType.Died));
		}

		public IObservable<HealthChange> ObserverHeal () {
			return healthChange.Where (hc => hc.healthChangeType == HealthChangeType.Heal && HasFlag (HealthEventType.Healed));
		}

		public IObservable<HealthChange> ObserverReplenish () {
			return healthChange.Where (hc => hc.healthChangeType == HealthChangeType.Replenish && HasFlag (HealthEventType.Replenished));
		}

		public IObservable<HealthChange> ObserverRevive () {
			return healthChange.Where (hc => hc.healthChangeType == HealthChangeType.Revive && HasFlag (HealthEventType.Revived));
		}

		public IObservable<HealthChange> ObserveMaxChange () {
			return healthChange.Where (hc => hc.healthChangeType == HealthChangeType.MaxChange && HasFlag (HealthEventType.MaxChanged));
		}

		public IObservable<HealthChange> ObserveAllChanges () {
			// Unlike the other streams, this one ignores the eventType flags.
			return healthChange;
		}

		private bool HasFlag (HealthEventType e) {
			// With eventType Damaged|Died (10), HasFlag(Healed) gives 10 & 1 = 0, so false; with
			// All (64) set, every check is true.
			return (this.eventType & HealthEventType.All) != 0 || (e & this.eventType) != 0;
		}

		private bool CanRaise (HealthChangeType healthChangeType) {
			if (healthChangeType == HealthChangeType.Damage && HasFlag (HealthEventType.Damaged)) return true;
			if (healthChangeType == HealthChangeType.Death && HasFlag (HealthEventType.Died)) return true;
			if (healthChangeType == HealthChangeType.Heal && HasFlag (HealthEventType.Healed)) return true;
			if (healthChangeType == HealthChangeType.Replenish && HasFlag (HealthEventType.Replenished)) return true;
			if (healthChangeType == HealthChangeType.Revive && HasFlag (HealthEventType.Revived)) return true;
			if (healthChangeType == HealthChangeType.MaxChange && HasFlag (HealthEventType.MaxChanged)) return true;
			return false;
		}

		public IObservable<Entity> ObserveEntity () {
			// Each event whose type passes the flags yields the owner entity of the Health that
			// changed.
			return healthChange.Where (hc => CanRaise (hc.healthChangeType)).Select (hc => hc.health.Owner);
		}

		public void AddEventFlag (HealthEventType flag) {
			eventType = eventType | flag;
		}

		public void RemoveEventFlag (HealthEventType flag) {
			// Removing All clears only its own bit, so flags that were set one by one stay on.
			eventType = eventType & ~flag;
		}

		void OnDestroy () {
			if (healthChange != null) {
				// Subscribers are completed first; the finally block still disposes and clears the
				// Subject if a subscriber throws in OnCompleted.
				try {
					healthChange.OnCompleted ();
				} finally {
					healthChange.Dispose ();
					healthChange = null;
				}
			}
		}
	}
}
