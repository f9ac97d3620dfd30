/*
 * Holds a serialized weighted drop table of entity ids, a scene pool per id, and a health-change
 * observer.
 */
using static CALDEZO.ECS;
using System.Collections.Generic;
using UnityEngine;

namespace CALDEZO {
	public class ItemDrops : RhinoComponent {
		[SerializeField]
		DropTable<EntityId> dropTable;
		[SerializeField]
		Dictionary<EntityId, ScenePool> dropPools;

		System.IObserver<HealthChange> deathObserver;

		void Awake() {
		}
	}
}
