/*
 * Holds inspector-set filters by entity ids, a tag and component ids, on a component that both
 * handles and provides entities.
 */
using System;
using static CALDEZO.ECS;
using UnityEngine;

namespace CALDEZO
{
	public class FilterEntity : MonoBehaviour, IEntityHandler, IEntityProvider
	{	
		[SerializeField] EntityId[] filterByIds;
		[SerializeField] Tag filterByTags;
		[SerializeField] ComponentId[] filterByComponents;

		public void Handle(Entity entity) {
		}

		public IObservable<Entity> ObserveEntity() {
			return null;
		}
	}
}
