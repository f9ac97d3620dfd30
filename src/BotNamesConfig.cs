/*
 * Creatable asset holding an Odin-serialized list of bot names; the getter hands out that same
 * list instance, not a copy.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

[CreateAssetMenu(fileName = "BotNames", menuName = "Configs/BotNames")]
public class BotNamesConfig : SerializedScriptableObject
{
	[OdinSerialize]
	List<string> botNames;
	public List<string> BotNames { get => botNames; }
}
