/*
 * Damages or heals a target Health, depending on whether the inspector type is Attacker or Healer.
 * Attach reads the base power from the matching config by the owner's id. Modify runs that power
 * through PowerMods with the target's owner, then calls Decrease or Increase. It publishes the
 * outcome through Modified, which ObserveKilled filters for deaths.
 */
using System;
using static CALDEZO.ECS;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;

namespace CALDEZO
{
	public class HealthModifer : RhinoComponent, IEntityHandler
	{
		public HealthModifierType HealthModifierType { get { return healthModifierType; } }

		public Skills.ModList<(Option<ECS.Entity> target, float power)> PowerMods {
			get { return mods ?? (mods = new Skills.ModList<(Option<ECS.Entity> target, float power)> ()); }
		}

		public ReactiveProperty<HealthModResult> Modified {
			get { return modified ?? (modified = new ReactiveProperty<HealthModResult> ()); }
		}

		public IObservable<HealthModResult> ObserveKilled {
			get { return Modified.Where (mr => mr.modifyResults == HealthChangeType.Death); }
		}

		[SerializeField] HealthModifierType healthModifierType;
		[SerializeField] [ShowIf ("healthModifierType", HealthModifierType.Attacker)] private AttackerConfig attackerConfig;
		[SerializeField] [ShowIf ("healthModifierType", HealthModifierType.Healer)] private HealerConfig healerConfig;

		public float Power {
			// Reading Power runs the mods with no target, so it can differ from the value Modify
			// uses for a given target.
			get { return Apply (Functional.None); }
			set { power = value; }
		}

		private float power;

		private Skills.ModList<(Option<ECS.Entity> target, float power)> mods;
		private ReactiveProperty<HealthModResult> modified;

		public override void Attach (ECS.Entity owner) {
			base.Attach (owner);
			// Only Attacker selects attackerConfig; every other type uses healerConfig. A missing
			// owner id makes the Dictionary indexer throw.
			Power = healthModifierType == HealthModifierType.Attacker ? attackerConfig.Values[owner.Id] : healerConfig.Values[owner.Id];
		}

		private float Apply (Option<ECS.Entity> target) {
			var power = this.power;
			// Mods apply only after PowerMods has created the list; until then the base power is
			// returned as set.
			if (mods != null) {
				power = Skills.ApplyMods (mods, (target, power)).power;
			}
			return power;
		}

		public void Handle (ECS.Entity entity) {
		}

		public HealthModResult Modify (Health health) {
			var healthChange = healthModifierType == HealthModifierType.Attacker ? health.Decrease (Owner, Apply (health.Owner)) : health.Increase (Owner, Apply (health.Owner));

			var result = new HealthModResult { target = health, modifier = this, modifyResults = healthChange.healthChangeType };
			Modified.Value = result;
			return result;
		}
	}
}
