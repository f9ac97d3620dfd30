/*
 * An asset, made from the Config/Healer menu, that maps entity ids to the power a Healer-type
 * HealthModifer reads on attach.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CALDEZO
{

	[CreateAssetMenu(menuName = "Config/Healer", fileName = "HealerConfig")]
	public class HealerConfig : SerializedScriptableObject
	{
		[Sirenix.Serialization.OdinSerialize] public Dictionary<ECS.EntityId, float> Values { get; }
	}

}
