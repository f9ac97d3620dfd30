using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using UnityEngine;

namespace CALDEZO
{
	public struct HealthChange
	{
		public float Percentage { get { return health.Percentage; } }

		public bool isMaxChange;
		public float oldAmount;
		public HealthChangeType healthChangeType;
		public ECS.Entity modifier;
		public Health health;

		public override string ToString () {
			return string.Format ("Delta {0} - Amount {1} / Max {2}", Delta, health.Amount, health.Max);
		}

		public float Delta { get { return health.Amount - oldAmount; } }

	}

	public class Health : ECS.RhinoComponent
	{
		/// <summary>
		/// Divides by the current Max, so after ModifyMaxHealth a full health is still 1.
		/// </summary>
		public float Percentage { get { return Amount / Max; } }

		[OdinSerialize] private HealthConfig config;

		public float Amount { get; private set; }
		public float Max { get; private set; }
		public bool IsAlive { get { return Amount > 0; } }

		public Skills.ModList<(ECS.Entity entity, float value)> OnModifyMods {
			get { return onModifyMods ?? (onModifyMods = new Skills.ModList<(ECS.Entity entity, float value)> ()); }
		}

		public HealthChange LastHealthChange { get { return lastHealthChange; } }

		public List<IObserver<HealthChange>> HealthChangeObservers {
			get { return observers ?? (observers = new List<IObserver<HealthChange>> (8)); }
		}

		private HealthChange lastHealthChange;
		private Skills.ModList<(ECS.Entity entity, float value)> onModifyMods;
		private List<IObserver<HealthChange>> observers;

		/// <summary>
		/// Disabling resets Max to the config value and only then refills to it, so a raised max
		/// leaves Amount no higher than the reset Max.
		/// </summary>
		private void OnDisable () {
			ResetMaxHealth ();
			Amount = Max;
		}

		private void OnDestroy () {
			if (observers != null) observers.Clear ();
		}

		public override void Attach (ECS.Entity owner) {
			base.Attach (owner);
			ResetMaxHealth ();
			Amount = Max;
			// Seeds a baseline change with a zero Delta, so LastHealthChange is readable before
			// any damage or healing.
			lastHealthChange = new HealthChange { health = this, modifier = owner, oldAmount = Amount };
		}

		/// <summary>
		/// The current amount only rises with the max when the flag is set; a lowered max always
		/// pulls the amount down. Example: Amount 80, newMax 50 gives an adjustment of -30, so
		/// Amount becomes 50.
		/// </summary>
		public HealthChange ModifyMaxHealth (ECS.Entity entity, float newMax, bool matchCurrentHealthOnMaxRaise = false) {
			var oldHealthAdjustment = newMax - Amount;
			Max = newMax;
			return Modify (entity, matchCurrentHealthOnMaxRaise ? oldHealthAdjustment : (oldHealthAdjustment < 0 ? oldHealthAdjustment : 0), true);
		}

		private void ResetMaxHealth () {
			Max = config.Values[Owner.Id];
		}

		public HealthChange Decrease (ECS.Entity modifier, float by) {
			return Modify (modifier, -by);
		}

		public HealthChange Increase (ECS.Entity modifier, float by) {
			return Modify (modifier, by);
		}

		private HealthChange Modify (ECS.Entity modifier, float by, bool isMaxChange = false) {
			// Clamping keeps Amount within 0 and Max; overshooting heals or overkills are dropped.
			var newAmount = Mathf.Clamp (Amount + by, 0f, Max);

			var healthChange = new HealthChange {
				modifier = modifier,
					health = this,
					oldAmount = Amount,
					isMaxChange = isMaxChange
			};

			// Amount is written first, so GetChangeType sees the new amount and its Delta.
			Amount = newAmount;
			healthChange.healthChangeType = GetChangeType (healthChange);

			lastHealthChange = healthChange;

			// Observers are iterated from a copy, so an observer may remove itself inside OnNext.
			if (observers != null) foreach (var o in observers.ToArray ())
					o.OnNext (healthChange);

			return healthChange;
		}

		private HealthChangeType GetChangeType (HealthChange hc) {
			// The checks run in priority order: a max change outranks death, and death or
			// replenish outrank damage and heal.
			if (hc.isMaxChange) return HealthChangeType.MaxChange;
			if (hc.health.Amount <= 0f) return HealthChangeType.Death;
			if (hc.health.Amount >= hc.health.Max) return HealthChangeType.Replenish;
			if (hc.Delta < 0f) return HealthChangeType.Damage;
			if (hc.Delta > 0f && hc.oldAmount <= 0f) return HealthChangeType.Revive;
			if (hc.Delta > 0f) return HealthChangeType.Heal;

			// Should not get here..
			return HealthChangeType.Damage;
		}
	}
}
