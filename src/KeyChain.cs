/*
 * Declares an empty KeyChain class that holds no state or behaviour.
 */
using Bolt;
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;

public class KeyChain
{
}
