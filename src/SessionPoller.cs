/*
 * Starts Bolt as a client on a scene-bound global listener and logs the session list each time it
 * updates. RoomProtocolToken is registered when Bolt starts, so room tokens attached to Photon
 * sessions can be read. For each Photon session it logs the current connection count,
 * Matchmaking.MaxPlayers, the host name and the token status; other sessions only log a warning.
 */
using UdpKit;
using udpkit.platform.photon.photon;
using UnityEngine;
using Bolt;
using UnityEngine.UI;
using TMPro;
using System;

[BoltGlobalBehaviour("SessionPoller")]
public class SessionPoller : GlobalEventListener {
    void Start()
    {
        Debug.Log("Starting client");
        // Start Client
        BoltLauncher.StartClient();
    }

    public override void BoltStartBegin()
    {
        Debug.Log("Registering token");
        // Registration has to happen inside BoltStartBegin, before any session list arrives
        // carrying these tokens.
        BoltNetwork.RegisterTokenClass<RoomProtocolToken>();
    }

    public override void SessionListUpdated(Map<System.Guid, UdpSession> sessionList)
    {
        Debug.Log("Rooms available: " + BoltNetwork.SessionList.Count + " at " + DateTime.UtcNow);

        foreach (var session in BoltNetwork.SessionList) 
        {
            UdpSession photonSession = session.Value;

            if (photonSession.Source == UdpSessionSource.Photon) 
            {
                PhotonSession p = photonSession as PhotonSession;
                // The as-cast yields null for any other token type, and token?.status then prints
                // as empty instead of throwing.
                RoomProtocolToken token = p.GetProtocolToken() as RoomProtocolToken;
                Debug.Log("Token null? - " + (token == null));
                // The room size is Matchmaking's MaxPlayers, not read from the session.
                Debug.Log(string.Format("Room: {0} / {1} - Name: {2} - Available: {3}", photonSession.ConnectionsCurrent, Matchmaking.MaxPlayers, photonSession.HostName, token?.status));
            } else {
                Debug.LogWarning("Not a photon session");
            }
        }
    }
}
