/*
 * Client-only Bolt listener that turns server network events into local scene changes: spawning
 * and removing pickups, growing or disabling players, switching a player to the shark, and
 * applying skins to received entities. Most work is passed to the static GameLogic, which holds
 * the shared player and pickup tables and the scene references. When this client gains control of
 * its entity, the listener caches the pickup container and off-screen pointer, starts the music,
 * aims the camera and wires up the joystick. Pickup creation events that arrive before that are
 * dropped because the container is still null. Init must supply the game config before a disable
 * event arrives.
 */
using System.Collections.Generic;
using Bolt;
using CALDEZO;
using UnityEngine;
using UnityEngine.UI;

[BoltGlobalBehaviour(BoltNetworkModes.Client)]
public class ClientCallbacks : GlobalEventListener
{
    private PickUpContainerConfig container;
    private OnscreenJoyStick joystick;
    private UIGuidingArrow sharkPointer;
    private GameConfig config;

    public void Init(GameConfig gameConfig)
    {
        this.config = gameConfig;
    }

    public override void OnEvent(CreatePickUpEvent evnt)
    {
        if (container == null) { return; }
        // PickUpId indexes the container's prefab list, and the server's InstanceId is copied onto
        // the spawned PickUpID component, looked up on the object first and then on its parents.
        var pickUp = Instantiate(container.PickUps[evnt.PickUpId], evnt.Position, evnt.Rotation);
        var id = pickUp.GetComponent<PickUpID>();
        if (id == null) { id = pickUp.GetComponentInParent<PickUpID>(); }

        id.Id = evnt.InstanceId;
    }

    public override void OnEvent(SpawnPickupOnCollision evnt)
    {
        GameLogic.SpawnPickup(evnt);
    }

    public override void EntityReceived(BoltEntity entity)
    {
        GameLogic.currentPlayers.TryGetValue(entity.gameObject, out PlayerBehavior pb);
        if (pb == null) { return; }
        var match = FindObjectOfType<Match>();

        var token = entity.attachToken as SkinToken;
        var skins = GameLogic.GetSharkAndBoatSkin(token, match.GetSkinsConfig());

        GameLogic.InitializePlayerBehavior(skins.First(), skins.Second(), pb);
    }

    public override void OnEvent(ServerPickedUpEvent evnt)
    {
        // Unknown instance ids are ignored, so a repeated pickup event does nothing.
        if (!GameLogic.pickUpsInScene.ContainsKey(evnt.InstanceId)) { return; }

        var pickUp = GameLogic.pickUpsInScene[evnt.InstanceId];
        Destroy(pickUp.gameObject);

        GameLogic.pickUpsInScene.Remove(evnt.InstanceId);
    }

    public override void OnEvent(ServerGrowSharkEvent evnt)
    {
        GameLogic.GrowShark(evnt, this);
    }

    public override void OnEvent(ServerDisablePlayer evnt)
    {
        GameLogic.DisablePlayer(evnt, false, this.config.gameData.Match, this);
    }

    public override void OnEvent(ServerSharkSelection evnt)
    {
        var pb = GameLogic.SwitchToJaws(evnt, this);

        StartCoroutine(GameLogic.TurnOnTrail(pb, evnt.Size));

        if (sharkPointer != null)
        {
            sharkPointer.SetTarget(evnt.EntityToTransform.transform);
        }

        // Only the client that controls this entity pulls its camera back by 20 units.
        if (pb.entity.hasControl)
        {
            Camera.main.GetComponent<FollowCam>().AddToOffset(0f, 0f, -20f);
        }
    }

    public override void ControlOfEntityGained(BoltEntity entity)
    {
        // Proximity music is muted before both tracks start, so at first only the human music is
        // heard.
        if (GameLogic.sceneRefs.MusicJawsProx != null)
        {
            GameLogic.sceneRefs.MusicJawsProx.volume = 0f;
        }
        GameLogic.sceneRefs.MusicHumans?.Play();
        GameLogic.sceneRefs.MusicJawsProx?.Play();

        GameLogic.currentPlayers.TryGetValue(entity.gameObject, out var playerBehavior);

        container = GameLogic.sceneRefs.PrefabContainer;
        sharkPointer = GameLogic.sceneRefs.OffScreenPointer;

        GameLogic.sceneRefs.FollowCam.TargettoFollow(entity.gameObject.transform);
        joystick = GameLogic.sceneRefs.JoyStick;
        joystick.JoyStickMoved += playerBehavior.OnJoystickMoved;

        GameLogic.gameData.myPlayer = entity;
    }
}
