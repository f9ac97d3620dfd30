/*
 * Adds a configured value to a reactive running total each time an entity is handled. It first
 * passes the entity and its value through Skills.ApplyMods with CollectionMods, which is created
 * on first access. Subscribers see every change through AmountChanged.
 */
using System;
using static CALDEZO.ECS;
using UniRx;
using UnityEngine;

namespace CALDEZO {
	public abstract class StatCollection : RhinoComponent, IEntityHandler {
		[SerializeField]
		StatCollectionConfig config;

		protected StatCollection() {}

		ReactiveProperty<float> Amount { get; } = new ReactiveProperty<float>();
		public IObservable<float> AmountChanged { get { return Amount; } }

		Skills.ModList<(Entity original, float amount)> modList;
		public Skills.ModList<(Entity original, float amount)> CollectionMods => modList ?? (modList = new Skills.ModList<(Entity original, float amount)>());

		/// <summary>
		/// Handle the entity being collected
		/// </summary>
		public void Handle(Entity entity) {
			// Entities whose id has no configured value leave Amount unchanged.
			var lookup = config.Values.Lookup(entity.Id);
			if ( lookup.IsSome() ) Amount.Value += Skills
				.ApplyMods(CollectionMods, (entity, lookup.ValueUnsafe()))
				.Second();
		}
	}
}
