/*
 * Pairs a player's Bolt entity with its connection, where a null connection marks the host's own
 * player. Spawn instantiates the player prefab with the skin token only if no entity exists yet,
 * then hands out control.
 */
using System;
using Bolt;
using Bolt.Matchmaking;
using UdpKit;
using CALDEZO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class PlayerObject
{
    public BoltEntity character;
    public BoltConnection connection;

    public Vector3 startPos;

    public bool IsServer { get { return connection == null; } }

    public bool IsClient { get { return connection != null; } }

    public void Spawn(Vector3 pos, bool isBot, SkinToken skinToken)
    {
        if (!character)
            character = BoltNetwork.Instantiate(BoltPrefabs.Player, skinToken, pos, Quaternion.identity);

        // The host's human player takes control itself and a client's player is assigned to its
        // connection; bots keep none.
        if (IsServer && !isBot)
            character.TakeControl();
        else if (IsClient && !isBot)
            character.AssignControl(connection);

        // The suffix is added on every call, so calling Spawn again on a bot adds it again.
        if (isBot)
            character.gameObject.name += "_Bot";
    }
}
