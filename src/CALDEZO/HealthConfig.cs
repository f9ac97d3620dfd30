/*
 * An asset that maps entity ids to the max health a Health component takes by its owner's id on
 * attach or disable.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CALDEZO
{
	[CreateAssetMenu(menuName = "Config/Health", fileName = "HealthConfig")]
	public class HealthConfig : SerializedScriptableObject
	{
		[Sirenix.Serialization.OdinSerialize] public Dictionary<ECS.EntityId, float> Values { get; }
	}
}
