/*
 * Base asset, serialized by Odin, that maps entity ids to the float each contributes when
 * collected.
 */
using static CALDEZO.ECS;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace CALDEZO {
	public abstract class StatCollectionConfig : SerializedScriptableObject {
		protected StatCollectionConfig() { }

		[OdinSerialize]
		public Dictionary<EntityId, float> Values { get; }
	}
}
