/*
 * Config asset, created from the Configs menu, holding a list of strings serialized by Odin;
 * Messages returns the list itself.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

[CreateAssetMenu(fileName = "LoadingMessages", menuName = "Configs/LoadingMessages")]
public class LoadingMessages : SerializedScriptableObject
{
    [OdinSerialize]
    private List<string> messages;

    public List<string> Messages { get { return messages; } }
}
