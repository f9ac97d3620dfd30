/*
 * Editor-created asset whose Odin-serialized dictionary maps each EntityId to a float value.
 */
using System.Collections.Generic;
using UnityEngine;
using static CALDEZO.ECS;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace CALDEZO
{
	[CreateAssetMenu(fileName = "AttackerConfig", menuName = "Config/Attacker", order = 0)]
	public class AttackerConfig : SerializedScriptableObject
	{
		[OdinSerialize]
		public Dictionary<EntityId, float> Values { get; }
	}
}
